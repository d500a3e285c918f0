/*
 * Indicator that pops in to show a gravity arrow. setInitialSize collapses it to near-zero scale
 * at a side position, which playScaleAnimation also uses as the move-out target. Moving in tweens
 * to full scale at a fixed spot over 0.41 s, and either way indicatorAnimationEnded is sent to
 * messageReceiver when the position tween ends.
 */
using UnityEngine;

public class GravityChangeIndicatorManager : MonoBehaviour
{
    public UISprite arrow;
	public UISprite bg;
	/// <summary>
	/// Set only in setInitialSize, so that must run before a move-out animation.
	/// </summary>
	private Vector3 smallerScale;
	private Vector3 sidePosition;

	public GameObject messageReceiver;
    
	void Awake()
	{
	}

	
    public void setInitialSize()
    {
		smallerScale = new Vector3(0.01f, 0.01f, 1f);
		gameObject.transform.localScale = smallerScale;
		sidePosition = new Vector3(-0f, -340f, 0f);
		gameObject.transform.localPosition = sidePosition;
	}
  
    public void setDirection(EGravityDirection _dir, string _src)
    {
		arrow.spriteName = _src;
    }
	
	public void playScaleAnimation(bool _isMoveIn)
	{
		Vector3 targetScale = smallerScale;
		Vector3 targetPosition = sidePosition;
		if(_isMoveIn)
		{
			targetScale = new Vector3(1f, 1f, 1f);
			targetPosition = new Vector3(35f, -260f, 0f);
		}
		float animaTime = 0.41f;
		TweenScale ts = TweenScale.Begin(this.gameObject, animaTime , targetScale);
		ts.method = UITweener.Method.EaseOut;
		TweenPosition tp = TweenPosition.Begin(this.gameObject, animaTime, targetPosition);
		tp.method = UITweener.Method.EaseOut;
		tp.eventReceiver = messageReceiver;
		tp.callWhenFinished = "indicatorAnimationEnded";
	}
}

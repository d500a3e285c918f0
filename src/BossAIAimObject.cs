/*
 * Fades two overlay sprites in and out around a boss effect and reports each phase by SendMessage
 * to the object set through messageReceiver. appearStart fades both in, waits waitTime, then sends
 * magicStartEnded; disappearStart waits first, fades both out, then sends magicFinalEnded. Only
 * the darkness tween carries the finish callback, since both tweens share fadeTime.
 */
using UnityEngine;

public class BossAIAimObject : MonoBehaviour
{
	public UISprite darkness;
	public UISprite snowWhite;
	
	private GameObject mMessageReceiver;
	

	public GameObject messageReceiver
	{
		set
		{
			mMessageReceiver = value;
		}
	}
	
	private float fadeTime;
	private float waitTime;



	void Awake()
	{
		// Scales by 480 over the window width, so a 960-pixel-wide window gives 0.5.
		float screenRatio = 480f / Utility.WindowSize.x;
		gameObject.transform.localScale = new Vector3(screenRatio, screenRatio,1);

		darkness.alpha = 0f;
		snowWhite.alpha = 0f;
		fadeTime = 0.21f;
		waitTime = 0.44f;
	}

	public void appearStart()
	{
		darkness.alpha = 0f;
		snowWhite.alpha = 0f;
		TweenAlpha tweenAlpha = TweenAlpha.Begin(darkness.gameObject, fadeTime, 1f);
		tweenAlpha.method = UITweener.Method.EaseOut;
		tweenAlpha.callWhenFinished = "appearEnd";
		tweenAlpha.eventReceiver = gameObject;
		TweenAlpha tweenAlpha2 = TweenAlpha.Begin(snowWhite.gameObject, fadeTime, 1f);
		tweenAlpha2.method = UITweener.Method.EaseOut;
	}

	void appearEnd()
	{
		Invoke("sendStartMessage", waitTime);
	}
	

	/// <summary>
	/// messageReceiver must be set before either sequence reaches this point.
	/// </summary>
	void sendStartMessage()
	{
		mMessageReceiver.SendMessage("magicStartEnded");
	}

	

	public void disappearStart()
	{
		Invoke("disappearEnd", waitTime);
	}
	
	void disappearEnd()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(darkness.gameObject, fadeTime, 0f);
		tweenAlpha.method = UITweener.Method.EaseIn;
		tweenAlpha.callWhenFinished = "sendEndMessage";
		tweenAlpha.eventReceiver = gameObject;
		TweenAlpha tweenAlpha2 = TweenAlpha.Begin(snowWhite.gameObject, fadeTime, 0f);
		tweenAlpha2.method = UITweener.Method.EaseIn;
	}
	
	void sendEndMessage()
	{
		mMessageReceiver.SendMessage("magicFinalEnded");
	}
}

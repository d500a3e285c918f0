/*
 * Horizontal gauge that shows a fraction by resizing a left-pivoted UISprite, so the left edge
 * stays put.
 */
using UnityEngine;

public class GaugeSprite : MonoBehaviour {
	protected UISprite sprite;
	protected float width;

	void Awake(){
		initSprite();
	}

	protected virtual void initSprite(){
		sprite = gameObject.GetComponent<UISprite>();
		if(sprite == null){
			CGLog.Error("ATTACH THIS COMPONENT TO SPRITE");
			return;
		}
		sprite.pivot = UIWidget.Pivot.Left;
		width = sprite.width;
	}
	
	/// <summary>
	/// Full width from Awake times the fraction, clamped to 1..full: at 200 px, 0.35 gives 70, 1.2
	/// gives 200 and 0 gives 1.
	/// </summary>
	public virtual void setPercent(float _percent, bool _animated){
		float pixels = width * _percent;
		if(pixels > width){
			pixels = width;
		}
		if(pixels < 1f){
			pixels = 1f;
		}
		
		if(_animated){
			TweenWidth tween = TweenWidth.Begin(sprite, 0.8f, (int)pixels);
			tween.steeperCurves = true;
			tween.method = UITweener.Method.EaseOut;
			tween.callWhenFinished = "biggerAnimationEnded";
			tween.eventReceiver = gameObject;
		} else {
			sprite.width = (int)pixels;
		}
	}
}

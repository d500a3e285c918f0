/*
 * Controls the goal display. It keeps one target object per success type, enables the one for the
 * current stage, reports where effects should fly to, and plays the check mark and ending glow
 * effects. The glow effects loop by chaining tweens: each tween's finish callback starts the
 * opposite fade on the same sprite. They keep running until endingEffectEnd destroys the tween
 * components.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetObjectManager : MonoBehaviour 
{
	public List<GameSceneTargetObject> targetObjects;
	public UISprite bgAuraSprite;
	public UISprite barHaloSprite;
	public UISprite barEffectSprite;
	public UISprite checkSprite;
	/// <summary>
	/// Every effect sprite starts hidden; the tweens fade them in later.
	/// </summary>
	void Awake()
	{
		bgAuraSprite.alpha = 0;
		barHaloSprite.alpha = 0;
		barEffectSprite.alpha = 0;
		checkSprite.alpha = 0;
	}
	
    /// <summary>
    /// Uses the first enabled target object. Its position is the manager's local position plus the
    /// target's, plus a mission offset for mission, collect and bomb goals; mission goals pass null
    /// instead of the tile. With no enabled target it falls back to the manager's own position.
    /// </summary>
    public Vector3 getCurrentTargetObjectPostion(Tile _target)
	{
		
		for(int i=0; i < targetObjects.Count ; i++)
		{
			GameSceneTargetObject targetObject = targetObjects[i];
			if( targetObject != null && targetObject.targetEnabled)
			{
				if(targetObject.successTargetType == EGameSuccessType.AchieveMission){
					return gameObject.transform.localPosition + targetObject.transform.localPosition + targetObject.GetCurrentMissionTargetPosition(null);
				}else if(targetObject.successTargetType == EGameSuccessType.CollectSomething){
					return gameObject.transform.localPosition + targetObject.transform.localPosition + targetObject.GetCurrentMissionTargetPosition(_target);
				}else if(targetObject.successTargetType == EGameSuccessType.MakeExplosiveBomb){
					return gameObject.transform.localPosition + targetObject.transform.localPosition + targetObject.GetCurrentMissionTargetPosition(_target);
				}else{
					return gameObject.transform.localPosition + targetObject.transform.localPosition;
				}
			}
		}
		
		return gameObject.transform.localPosition;
	}

	
	public void setSuccessType( EGameSuccessType _sucType )
	{
		for(int i=0; i < targetObjects.Count ; i++)
		{
			GameSceneTargetObject targetObject = targetObjects[i];
			if( targetObject!=null )
			{
				// The list index is compared with the enum's integer value, so targetObjects must
				// be ordered like EGameSuccessType; a value of 2, for example, enables only
				// element 2 and disables all others.
				if(i != (int)_sucType){
					targetObject.targetEnabled = false;
				}else{
					targetObject.targetEnabled = true;
				}
			}
		}
	}
	
	public void endingEffectStart()
    {
		haloFadeAnimation();
		effectFadeAnimation();
    }
	
	public void checkAnimation() {
		// Mission, collect and bomb goals get no check mark.
		if(GameManager.mapData.firstSuccessType == EGameSuccessType.AchieveMission 
                   || GameManager.mapData.firstSuccessType == EGameSuccessType.CollectSomething 
                   || GameManager.mapData.firstSuccessType == EGameSuccessType.MakeExplosiveBomb)
		{
			return;
		}
		
		TweenSize twn = checkSprite.gameObject.GetComponent<TweenSize>();
		// The TweenSize added by the first run stays on the sprite, so the check animation plays
		// only once.
		if ( twn != null ) {
			return;
		}
		
		TweenAlpha alphaTween = TweenAlpha.Begin(checkSprite.gameObject, 0.4f, 1.0f);
		alphaTween.method = UITweener.Method.EaseOut;
		
		int oriWidth = checkSprite.width;
		int oriHeight = checkSprite.height;
		// The check starts four times larger and shrinks back over 0.9 seconds while fading in
		// over 0.4 seconds; a 40 by 40 sprite grows to 160 by 160 and eases back to 40 by 40.
		checkSprite.width = oriWidth * 4;
		checkSprite.height = oriHeight * 4;
		
		TweenSize sizeTween = TweenSize.Begin(checkSprite as UIWidget, 0.9f, oriWidth, oriHeight );
		sizeTween.method = UITweener.Method.EaseIn;
		sizeTween.steeperCurves = true;
		
		SoundManager.playGameSceneSound(EGameSceneSound.GoalComplete);
	}
	
	public void endingEffectEnd()
    {
        // Destroying the tween components breaks the fade loops, since no finish callback is left
        // to start the next fade; alpha is then forced to 0.
        TweenAlpha tweenAlpha = bgAuraSprite.GetComponent<TweenAlpha>();
		
		if(tweenAlpha!=null){
			Destroy(tweenAlpha);
		}
		bgAuraSprite.alpha = 0;
		
		TweenAlpha tweenAlpha2 = barEffectSprite.GetComponent<TweenAlpha>();
		if(tweenAlpha2!=null){
			Destroy(tweenAlpha2);
		}
		barEffectSprite.alpha = 0;
    }
	
	void barShakeAnimation()
	{
		// Together with barShakeBigger, this ping-pongs bgAuraSprite between 102 percent and
		// normal scale every 0.11 seconds.
		TweenScale scaleTween = TweenScale.Begin(bgAuraSprite.gameObject, 0.11f, new Vector3( 1.02f, 1.02f, 1.0f));
		scaleTween.method = UITweener.Method.EaseOut;
		scaleTween.callWhenFinished = "barShakeBigger";
		scaleTween.eventReceiver = gameObject;
	}
	
	void barShakeBigger()
	{
		TweenScale scaleTween = TweenScale.Begin(bgAuraSprite.gameObject, 0.11f, Vector3.one);
		scaleTween.method = UITweener.Method.EaseOut;
		scaleTween.callWhenFinished = "barShakeAnimation";
		scaleTween.eventReceiver = gameObject;
	}
	
	void haloFadeAnimation()
	{
		// The halo loop runs on bgAuraSprite: it fades in over 0.4 seconds, haloHideAnimation
		// fades it out over 0.4 seconds, and then it comes back here.
		TweenAlpha alphaTween = TweenAlpha.Begin(bgAuraSprite.gameObject, 0.4f, 1.0f);
		alphaTween.method = UITweener.Method.EaseIn;
		alphaTween.callWhenFinished = "haloHideAnimation";
		alphaTween.eventReceiver = gameObject;
	}
	
	void haloHideAnimation()
	{
		TweenAlpha alphaTween = TweenAlpha.Begin(bgAuraSprite.gameObject, 0.4f, 0);
		alphaTween.method = UITweener.Method.EaseOut;
		alphaTween.callWhenFinished = "haloFadeAnimation";
		alphaTween.eventReceiver = gameObject;
	}
	
	void effectFadeAnimation()
	{
		// Same loop as the halo, but on barEffectSprite through effectHideAnimation.
		TweenAlpha alphaTween = TweenAlpha.Begin(barEffectSprite.gameObject, 0.4f, 1.0f);
		alphaTween.method = UITweener.Method.EaseIn;
		alphaTween.callWhenFinished = "effectHideAnimation";
		alphaTween.eventReceiver = gameObject;
	}
	
	void effectHideAnimation()
	{
		TweenAlpha alphaTween = TweenAlpha.Begin(barEffectSprite.gameObject, 0.4f, 0);
		alphaTween.method = UITweener.Method.EaseOut;
		alphaTween.callWhenFinished = "effectFadeAnimation";
		alphaTween.eventReceiver = gameObject;
	}
}

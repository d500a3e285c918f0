using UnityEngine;
using System;

/// <summary>
/// Next/previous chapter button at the end of the map. When the next chapter is unlocked it plays
/// its unlock animation (the lock fades, the button bounces), then calls callback.
/// </summary>
public class ChapterButton : MonoBehaviour
{
	public bool isUnlocked;
	public Action callback;

	public UISprite lockSprite;
	public float unlockAnimationTime = 0.6f;

	private Vector3 originalScale;

	public void PlayeUnlockAnimation()
	{
		isUnlocked = true;

		if (lockSprite != null)
		{
			TweenAlpha.Begin(lockSprite.gameObject, unlockAnimationTime * 0.5f, 0.0f);
		}

		originalScale = transform.localScale;

		TweenScale ts = TweenScale.Begin(gameObject, unlockAnimationTime * 0.5f, originalScale * 1.2f);
		ts.steeperCurves = true;
		ts.method = UITweener.Method.EaseOut;
		ts.callWhenFinished = "unlockScaleUpEnded";
		ts.eventReceiver = gameObject;
	}

	void unlockScaleUpEnded()
	{
		TweenScale ts = TweenScale.Begin(gameObject, unlockAnimationTime * 0.5f, originalScale);
		ts.steeperCurves = true;
		ts.method = UITweener.Method.EaseIn;
		ts.callWhenFinished = "unlockAnimationEnded";
		ts.eventReceiver = gameObject;
	}

	void unlockAnimationEnded()
	{
		// Called once: the callback is cleared before it runs.
		Action call = callback;
		callback = null;

		if (call != null)
		{
			call();
		}
	}
}

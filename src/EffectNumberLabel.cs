/*
 * Animates a NumberLabel so its digit sprites bounce up and down one after another. setScoreLabel
 * sets the text and lengthens the lifetime to fit the digits. effectBegan then schedules one rise
 * per sprite, and each tween callback starts that sprite's fall.
 */
using UnityEngine;

public class EffectNumberLabel : Effect {

	NumberLabel label;
	Vector3 textOriginScale;

	float addedTimeValue;
	float upperValue;

	void Awake () {
		base.Awake();
		label = gameObject.GetComponent<NumberLabel>();
		if (label == null) {
			CGLog.Error ("ATTACH EffectNumberLabel to NumberLabel");
			return;
		}

		effectTime = 0.21f;
		addedTimeValue = 0.14f;
		upperValue = 15f;
	}

	public void setScoreLabel (int _score, ETileColor _color) {
		label.text = _score.ToString();
		label.color = Utility.blockColor(_color);
		label.depth = 100;

		label.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

		// This adds to the lifetime rather than replacing it: 3 digit sprites give 0.21 + 4*0.14 =
		// 0.77 s, so the last digit, starting at 0.28 s and landing at 0.56 s, finishes before the
		// effect ends.
		effectTime += (label.allTextSprites.Count + 1) * addedTimeValue;
	}

	// text open animation
	protected override void effectBegan () {
		int index = 0;
		foreach (UISprite s in label.allTextSprites) {
			Utility.InvokeProgress(this, "moveUpAnimationStart", s, index++ * addedTimeValue);
		}
		base.effectBegan();
	}

	void moveUpAnimationStart (UISprite _s) {
		Vector3 moveUpV3;
		moveUpV3 = _s.transform.localPosition;
		moveUpV3.y += upperValue;
		TweenPosition tween = TweenPosition.Begin(_s.gameObject, addedTimeValue, moveUpV3);
		tween.method = UITweener.Method.EaseOut;
		tween.callWhenFinished = new System.Action<TweenPosition>(downAnimationStart).Method.Name;
		tween.eventReceiver = this.gameObject;
	}

	void downAnimationStart (TweenPosition _moveUp) {
		UISprite sprite = _moveUp.cachedTransform.gameObject.GetComponent<UISprite>();

		Vector3 downV3;
		downV3 = sprite.transform.localPosition;
		downV3.y -= upperValue;
		TweenPosition tween = TweenPosition.Begin(sprite.gameObject, addedTimeValue, downV3);
		tween.method = UITweener.Method.EaseIn;
	}

	protected override void endEffect () {
		base.endEffect ();
	}
}

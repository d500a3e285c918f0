/*
 * Draws a line that grows from a start point toward a target. setPosition must come after
 * setAtlasAndFont and before playEffect, because it uses the sprite and sets the rotation, length
 * and scale that effectBegan animates.
 */
using UnityEngine;

public class EffectLine : Effect {
	private UISprite lineSprite;

	float length;
	public override void setAtlasAndFont(UIAtlas _atlas, UIFont _font)
	{
		base.setAtlasAndFont(_atlas, _font);
		
		lineSprite = this.gameObject.GetComponent<UISprite>();
		if (lineSprite == null) {
			CGLog.Error ("ATTACH EffectLine ON UISprite");
			return;
		}
		
		lineSprite.MakePixelPerfect();
		lineSprite.transform.localScale *= 2f;
		// A bottom pivot makes the y-scale tween stretch the sprite away from its base instead of
		// from its middle.
		lineSprite.pivot = UIWidget.Pivot.Bottom;
		lineSprite.depth = 105;
	}
	
	protected override void effectBegan () {
		effectTime = 0.54f;
		
		// Growth has two stages: first to 88% of the length over 75% of the time, then in
		// biggerAnimationEnded 60% as wide and 15% longer; length 100 gives y 88, then 101.2.
		destScale.y = length * 0.88f;
		TweenScale tween = TweenScale.Begin(lineSprite.gameObject, effectTime*0.75f, destScale);
		tween.method = UITweener.Method.EaseIn;
		tween.callWhenFinished = new System.Action(biggerAnimationEnded).Method.Name;
		tween.eventReceiver = this.gameObject;
	}
	
	void biggerAnimationEnded () {
		destScale.x *= 0.6f;
		destScale.y *= 1.15f;
		TweenScale tween = TweenScale.Begin(lineSprite.gameObject, effectTime*0.14f, destScale);
		tween.method = UITweener.Method.EaseOut;
	}
	
	public void setPosition (Vector3 _start, Vector3 _dest) {
		Vector3 diff = _dest - _start;
		float zAngle = 0f;
		if (diff.x != 0f) {
			// Atan2 measures from the x axis, but the sprite's length runs along y, hence the -90;
			// a target straight to the right gives -90.
			zAngle = (Mathf.Atan2(diff.y, diff.x) *180/Mathf.PI) - 90f;
		}
		else if (diff.y > 0f)
			zAngle = 0f;
		else if (diff.y < 0f)
			zAngle = 180f;
		
		Quaternion q = Quaternion.Euler(new Vector3(0, 0, zAngle));
		lineSprite.transform.localRotation = q;
		length = Vector3.Distance(_start, _dest);
		destScale = lineSprite.transform.localScale;
		destScale.y = 1f;
		lineSprite.transform.localScale = destScale;
	}

}

using UnityEngine;

/// <summary>
/// A sprite effect on a UISprite: the praise after a combo (sized by the praise like
/// EffectAfterMatch) or a named sprite played once over a tile.
/// </summary>
public class EffectSprite : Effect {

	private UISprite sprite;
	private float playTime = 0.5f;

	public override void setAtlasAndFont(UIAtlas _atlas, UIFont _font) {
		base.setAtlasAndFont(_atlas, _font);

		sprite = gameObject.GetComponent<UISprite>();
		if(sprite == null) {
			CGLog.Error("ATTACH EffectSprite ON UISprite");
			return;
		}
		sprite.atlas = atlas;
		sprite.depth = 100;
	}

	public void setAfterMatch(EEffectAfterMatchType _type) {
		if(_type == EEffectAfterMatchType._ERROR_) {
			return;
		}
		sprite.spriteName = "aftermatch_" + _type.ToString().ToLower();
		sprite.MakePixelPerfect();

		// Same sizing as EffectAfterMatch: value 8 is full size.
		float size = Mathf.Sqrt(((int)_type + 6) / 14f);
		gameObject.transform.localScale = new Vector3(size, size, 1f);
		playTime = 0.94f;
	}

	public void setManual(string _src) {
		sprite.spriteName = _src;
		sprite.MakePixelPerfect();
		playTime = 0.5f;
	}

	protected override void effectBegan() {
		effectTime = playTime;

		// Pops in, then fades over the last third.
		Vector3 scale = gameObject.transform.localScale;
		gameObject.transform.localScale = scale * 0.6f;
		TweenScale ts = TweenScale.Begin(gameObject, effectTime / 3f, scale);
		ts.method = UITweener.Method.EaseOut;

		sprite.alpha = 1f;
		TweenAlpha ta = TweenAlpha.Begin(gameObject, effectTime / 3f, 0f);
		ta.delay = effectTime * 2f / 3f;
	}
}

using UnityEngine;

/// <summary>
/// A text effect on a UILabel: a score in the tile's colour, a combo count or a miss. The
/// text rises a little and fades out. It is not destroyed at the end, so EffectManager can
/// keep one per cell and play it again.
/// </summary>
public class EffectText : Effect {

	private UILabel label;
	private float riseHeight = 30f;

	public override void setAtlasAndFont(UIAtlas _atlas, UIFont _font) {
		base.setAtlasAndFont(_atlas, _font);

		label = gameObject.GetComponent<UILabel>();
		if(label == null) {
			CGLog.Error("ATTACH EffectText ON UILabel");
			return;
		}
		label.font = font;
		label.fontSize = 36;
		label.depth = 100;
	}

	public string text {
		get {
			return label.text;
		}
		set {
			label.text = value;
		}
	}

	public void setScore(int _score, ETileColor _color) {
		label.text = _score.ToString();
		label.color = Utility.blockColor(_color);
	}

	public void setCombo(int _comboCount, ETileColor _color) {
		label.text = _comboCount.ToString() + " COMBO";
		label.color = Utility.blockColor(_color);
	}

	public void setMissEffect() {
		label.text = "MISS";
		label.color = Color.white;
	}

	protected override void effectBegan() {
		effectTime = 0.6f;
		// Kept for the next play; EffectManager only deactivates it.
		destroyAuto = false;

		label.alpha = 1f;
		TweenPosition tp = TweenPosition.Begin(gameObject, effectTime, effectPosition + new Vector3(0, riseHeight, 0));
		tp.method = UITweener.Method.EaseOut;

		// Fades over the last third.
		TweenAlpha ta = TweenAlpha.Begin(gameObject, effectTime / 3f, 0f);
		ta.delay = effectTime * 2f / 3f;
	}
}

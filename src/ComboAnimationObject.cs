using UnityEngine;

/// <summary>
/// Announces a combo that earns an explosive: shows the combo count and the explosive's
/// sprite while the board settles. TileManager flies the explosive from explosivePosition.
/// </summary>
public class ComboAnimationObject : MonoBehaviour {

	public UILabel comboLabel;
	public UISprite explosiveSprite;

	public Vector3 explosivePosition {
		get {
			Vector3 pos = gameObject.transform.localPosition;
			if(explosiveSprite != null) {
				pos += explosiveSprite.transform.localPosition;
			}
			return pos;
		}
	}

	public void animationStart(ETileType _explosiveType, int _comboCount) {
		if(comboLabel != null) {
			comboLabel.text = _comboCount.ToString() + " COMBO";
			comboLabel.alpha = 1f;
		}
		if(explosiveSprite != null) {
			explosiveSprite.spriteName = TileSprite.GetTileSpriteName(_explosiveType);
			explosiveSprite.alpha = 1f;
		}

		gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		TweenScale ts = TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		ts.method = UITweener.Method.EaseOut;
	}

	public void animationEnd() {
		if(comboLabel != null) {
			TweenAlpha.Begin(comboLabel.gameObject, 0.2f, 0f);
		}
		if(explosiveSprite != null) {
			TweenAlpha.Begin(explosiveSprite.gameObject, 0.2f, 0f);
		}
	}
}

using UnityEngine;

/// <summary>
/// Holds the explosive a combo earned until the next combo starts: the explosive's sprite
/// flies here and stays shown; comboEnd clears it.
/// </summary>
public class ComboExplosiveObject : MonoBehaviour {

	private UISprite heldSprite;

	public bool HasComboExplosive {
		get {
			return heldSprite != null;
		}
	}

	public void flyExplosiveAnimation(ETileType _explosiveType, UISprite _sprite) {
		if(heldSprite != null) {
			Destroy(heldSprite.gameObject);
		}
		heldSprite = _sprite;

		TweenPosition tp = TweenPosition.Begin(_sprite.gameObject, 0.4f, gameObject.transform.localPosition);
		tp.method = UITweener.Method.EaseIn;
		tp.steeperCurves = true;
	}

	public void comboEnd() {
		if(heldSprite != null) {
			Destroy(heldSprite.gameObject);
			heldSprite = null;
		}
	}
}

using UnityEngine;

/// <summary>
/// A portal on the board. Tiles fall into an entry portal and come out of the exit portal
/// with the same id; a positive id is an exit. The sprite turns with the gravity.
/// </summary>
public class PortalObject : MonoBehaviour {

	public UISprite portalSprite;

	private bool mIsOut = false;

	/// <summary>
	/// An entry sits at the bottom of its cell along the gravity and an exit at the top, so
	/// a vertical gravity keeps the sprite upright and a horizontal one turns it by 90 degrees.
	/// </summary>
	public void setGravityDirection(EMovingDirection _d, bool _isOut) {
		mIsOut = _isOut;

		float angle = (_d == EMovingDirection.Horizontal) ? 90f : 0f;
		gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
		resetSprite();
	}

	public void setIsOut(int _id) {
		mIsOut = _id > 0;
		resetSprite();
	}

	/// <summary>
	/// A tile came through: the portal swells and settles back.
	/// </summary>
	public void playPortalAnimation() {
		gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
		TweenScale ts = TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		ts.method = UITweener.Method.EaseOut;
	}

	void resetSprite() {
		if(portalSprite == null) {
			return;
		}
		portalSprite.spriteName = mIsOut ? "portal_out" : "portal_in";
		portalSprite.width = GameManager.Instance.tileWidth;
		portalSprite.height = GameManager.Instance.tileHeight;
		portalSprite.depth = 7;
	}
}

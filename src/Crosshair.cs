using UnityEngine;

/// <summary>
/// The aim shown while a bomb is dragged. When a bomb is touched it rises from the tile by
/// upperHeight, above the finger; TileManager then moves it with crosshairDragged, keeping it
/// within range of the bomb. If it is turned off while still rising, messageReceiver is told
/// with crosshairMoveUpCanceled.
/// </summary>
public class Crosshair : MonoBehaviour {

	public GameObject messageReceiver;
	public UISprite crosshairSprite;

	// Height above the finger and farthest reach from the bomb, in board units. Zero takes
	// one tile and 2.3 tiles, which covers the 5x5 aim area without its corners.
	public float upperHeight;
	public float range;

	private ECrosshairType crosshairType = ECrosshairType.Disabled;
	private TweenPosition moveUpTween;
	private bool isMovingUp = false;

	const float moveUpTime = 0.12f;

	void Awake() {
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		if(upperHeight <= 0) {
			upperHeight = tileSize.y;
		}
		if(range <= 0) {
			range = tileSize.x * 2.3f;
		}
	}

	public void setCrosshairType(ECrosshairType _type) {
		setCrosshairType(_type, null);
	}

	public void setCrosshairType(ECrosshairType _type, Tile _t) {
		crosshairType = _type;

		if(_type == ECrosshairType.Disabled) {
			bool canceled = isMovingUp;
			stopMoveUp();
			setVisible(false);

			if(canceled && messageReceiver != null) {
				messageReceiver.SendMessage("crosshairMoveUpCanceled", SendMessageOptions.DontRequireReceiver);
			}
			return;
		}

		setVisible(true);
		if(_t == null) {
			return;
		}

		// Rises from the bomb to the aim height.
		Vector3 start = _t.transform.localPosition;
		gameObject.transform.localPosition = start;
		moveUpTween = TweenPosition.Begin(gameObject, moveUpTime, start + new Vector3(0, upperHeight, 0));
		moveUpTween.method = UITweener.Method.EaseOut;
		moveUpTween.callWhenFinished = "crosshairMoveUpEnded";
		moveUpTween.eventReceiver = gameObject;
		isMovingUp = true;
	}

	public void crosshairDragged(Vector3 _position) {
		if(crosshairType == ECrosshairType.Disabled) {
			return;
		}
		// A drag takes over from the rise.
		if(isMovingUp) {
			stopMoveUp();
		}
		gameObject.transform.localPosition = _position;
	}

	void crosshairMoveUpEnded() {
		isMovingUp = false;
	}

	void stopMoveUp() {
		isMovingUp = false;
		if(moveUpTween != null) {
			moveUpTween.enabled = false;
			moveUpTween = null;
		}
	}

	void setVisible(bool _visible) {
		if(crosshairSprite != null) {
			crosshairSprite.alpha = _visible ? 1f : 0f;
		}
	}
}

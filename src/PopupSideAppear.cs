using UnityEngine;

/// <summary>
/// Popup that slides in from the left side of the screen and slides back out to it.
/// </summary>
public class PopupSideAppear : PopupBase {
	private Vector3 popupAppearPos;
	private Vector3 popupDisappearPos;

	private bool destroyWhenDisappear;

	protected override void initPopup() {
		// The authored position is where it appears; it waits 620 units to the left of it.
		popupAppearPos = popupObject.transform.localPosition;
		popupDisappearPos = popupAppearPos;
		popupDisappearPos.x -= 620f;

		popupObject.transform.localPosition = popupDisappearPos;

		base.initPopup();

		moveTime = 0.35f;
	}

	public override void moveIn() {
		base.moveIn();

		// The slide starts a moment after the darkness begins to fade in.
		Invoke("moveSideIn", 0.05f);
	}

	private void moveSideIn() {
		TweenPosition temp = TweenPosition.Begin(popupObject, moveTime - 0.01f, popupAppearPos);
		temp.steeperCurves = true;
		temp.method = UITweener.Method.EaseOut;
	}

	public override void moveOut(bool _destroy) {
		destroyWhenDisappear = _destroy;

		TweenPosition temp = TweenPosition.Begin(popupObject, moveTime - 0.01f, popupDisappearPos);
		temp.steeperCurves = true;
		temp.method = UITweener.Method.EaseIn;
		temp.callWhenFinished = "sideMoveOutEnded";
		temp.eventReceiver = gameObject;
	}

	/// <summary>
	/// The darkness fades out (and the popup is destroyed or hidden) once it is off screen.
	/// </summary>
	private void sideMoveOutEnded() {
		base.moveOut(destroyWhenDisappear);
	}
}

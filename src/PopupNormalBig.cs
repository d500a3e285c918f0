using UnityEngine;

/// <summary>
/// Popup in the middle of the screen: it grows from small to its own scale while the darkness fades
/// in, and shrinks away while the darkness fades out.
/// </summary>
public class PopupNormalBig : PopupBase {
	private Vector3 popupAppearScale;
	private Vector3 popupDisappearScale;

	/// <summary>
	/// Subclasses may set popupObject's scale before calling this (GameStartPopup uses 0.9): the
	/// scale it has here is the one it appears at.
	/// </summary>
	protected override void initPopup() {
		popupAppearScale = popupObject.transform.localScale;
		popupDisappearScale = popupAppearScale * 0.01f;

		// Hidden until the manager calls moveIn.
		popupObject.transform.localScale = popupDisappearScale;

		base.initPopup();
	}

	public override void moveIn() {
		base.moveIn();

		TweenScale temp = TweenScale.Begin(popupObject, moveTime * 0.5f, popupAppearScale);
		temp.steeperCurves = true;
		temp.method = UITweener.Method.EaseOut;
	}

	public override void moveOut(bool _destroy) {
		base.moveOut(_destroy);

		// Ends with the darkness fade, which destroys or hides the popup.
		TweenScale temp = TweenScale.Begin(popupObject, moveTime * 0.5f, popupDisappearScale);
		temp.steeperCurves = true;
		temp.method = UITweener.Method.EaseIn;
	}

	/// <summary>
	/// Closes the popup for good.
	/// </summary>
	public void moveOut() {
		moveOut(true);
	}
}

using UnityEngine;

/// <summary>
/// Small popup that grows out of a point on the board (a tile, an item button) over its darkness,
/// then shows its next button. It is not queued by PopupManager: when it closes it sends
/// smallPopupClosed to messageReceiver, which destroys it; with no receiver it destroys itself.
/// </summary>
public class PopupSmallAppear : MonoBehaviour {
	public UISprite darkness;
	public GameObject popupObject;
	public GameObject nextButton;
	public GameObject messageReceiver;

	protected float moveTime = 0.3f;

	private float darknessAlpha;
	private Vector3 popupAppearPos;
	private Vector3 popupAppearScale;
	private bool closing;

	/// <summary>
	/// Moves the popup from _from (a local position beside it) to where it was authored, growing
	/// from small to its own scale.
	/// </summary>
	public void appear(Vector3 _from) {
		closing = false;

		popupAppearPos = popupObject.transform.localPosition;
		popupAppearScale = popupObject.transform.localScale;

		if (nextButton != null) {
			nextButton.SetActive(false);
		}

		popupObject.transform.localPosition = _from;
		popupObject.transform.localScale = popupAppearScale * 0.01f;

		TweenPosition tp = TweenPosition.Begin(popupObject, moveTime, popupAppearPos);
		tp.steeperCurves = true;
		tp.method = UITweener.Method.EaseOut;

		TweenScale ts = TweenScale.Begin(popupObject, moveTime, popupAppearScale);
		ts.steeperCurves = true;
		ts.method = UITweener.Method.EaseOut;
		ts.callWhenFinished = "movePopupEnded";
		ts.eventReceiver = gameObject;

		if (darkness != null) {
			darknessAlpha = darkness.alpha;
			darkness.alpha = 0.0f;
			TweenAlpha.Begin(darkness.gameObject, moveTime, darknessAlpha);
		}
	}

	/// <summary>
	/// The popup has arrived: its next button pops up.
	/// </summary>
	protected virtual void movePopupEnded() {
		if (nextButton == null) {
			nextButtonAppeared();
			return;
		}

		Vector3 buttonScale = nextButton.transform.localScale;
		nextButton.transform.localScale = buttonScale * 0.01f;
		nextButton.SetActive(true);

		TweenScale ts = TweenScale.Begin(nextButton, moveTime * 0.5f, buttonScale);
		ts.steeperCurves = true;
		ts.method = UITweener.Method.EaseOut;
		ts.callWhenFinished = "nextButtonAppeared";
		ts.eventReceiver = gameObject;
	}

	protected virtual void nextButtonAppeared() {
	}

	/// <summary>
	/// Closes the popup: it shrinks away with the darkness, then reports to its receiver.
	/// </summary>
	protected virtual void okButtonClicked() {
		if (closing) {
			return;
		}
		closing = true;

		TweenScale ts = TweenScale.Begin(popupObject, moveTime * 0.5f, popupObject.transform.localScale * 0.01f);
		ts.steeperCurves = true;
		ts.method = UITweener.Method.EaseIn;
		ts.callWhenFinished = "popupDisappeared";
		ts.eventReceiver = gameObject;

		if (darkness != null) {
			TweenAlpha.Begin(darkness.gameObject, moveTime * 0.5f, 0.0f);
		}
	}

	private void popupDisappeared() {
		if (messageReceiver != null) {
			messageReceiver.SendMessage("smallPopupClosed", this);
		} else {
			Destroy(gameObject);
		}
	}
}

using UnityEngine;

/// <summary>
/// The opening and the end of a game. The opening (TileManager invokes openingStart by name
/// just after the board is made) drops the goal flag in and takes it out again; a tap skips
/// it. Either way TileManager.openingFlagMoveEnded starts play. endingStart, after the board
/// has left the screen, opens the ResultPopup.
/// </summary>
public class GameEndingManager : MonoBehaviour {

	public GameObject openingFlag;
	public ResultPopup resultPopupSample;

	// seconds the flag takes to come in, stays, and takes to go out
	const float flagMoveTime = 0.4f;
	const float flagStayTime = 1.0f;

	private bool openingPlaying = false;
	private Vector3 flagShownPosition;

	void openingStart() {
		GameManager.Instance.gameStatus = EGameStatus.Appearing;
		openingPlaying = true;

		if(openingFlag == null) {
			openingEnded();
			return;
		}

		// The flag comes down from above the screen to where the scene placed it.
		flagShownPosition = openingFlag.transform.localPosition;
		Vector2 winSize = Utility.WindowSize;
		openingFlag.SetActive(true);
		openingFlag.transform.localPosition = flagShownPosition + new Vector3(0, winSize.y, 0);

		TweenPosition tp = TweenPosition.Begin(openingFlag, flagMoveTime, flagShownPosition);
		tp.method = UITweener.Method.EaseOut;
		tp.callWhenFinished = "openingFlagMoveInEnded";
		tp.eventReceiver = gameObject;
	}

	void openingFlagMoveInEnded() {
		if(!openingPlaying) {
			return;
		}
		Invoke("openingFlagMoveOut", flagStayTime);
	}

	void openingFlagMoveOut() {
		if(!openingPlaying) {
			return;
		}
		Vector2 winSize = Utility.WindowSize;
		TweenPosition tp = TweenPosition.Begin(openingFlag, flagMoveTime, flagShownPosition - new Vector3(0, winSize.y, 0));
		tp.method = UITweener.Method.EaseIn;
		tp.callWhenFinished = "openingFlagMoveOutEnded";
		tp.eventReceiver = gameObject;
	}

	void openingFlagMoveOutEnded() {
		if(!openingPlaying) {
			return;
		}
		openingFlag.SetActive(false);
		openingFlag.transform.localPosition = flagShownPosition;
		openingEnded();
	}

	/// <summary>
	/// A tap during the opening ends it at once.
	/// </summary>
	public void openingSkip() {
		if(!openingPlaying) {
			return;
		}
		CancelInvoke("openingFlagMoveOut");
		if(openingFlag != null) {
			TweenPosition tp = openingFlag.GetComponent<TweenPosition>();
			if(tp != null) {
				tp.enabled = false;
			}
			openingFlag.SetActive(false);
			openingFlag.transform.localPosition = flagShownPosition;
		}
		openingEnded();
	}

	/// <summary>
	/// Runs once per opening, whether it played out or was skipped.
	/// </summary>
	void openingEnded() {
		openingPlaying = false;
		TileManager.Instance.openingFlagMoveEnded();
	}

	/// <summary>
	/// The board's last animation has ended: the result popup shows whether the stage was
	/// cleared.
	/// </summary>
	public void endingStart() {
		bool isSucceeded = GameManager.Instance.endingStatus != EGameEndingStatus.Failed;

		GameObject go = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, resultPopupSample.gameObject);
		ResultPopup popup = go.GetComponent<ResultPopup>();
		if(popup == null) {
			CGLog.Error("CHECK RESULT POPUP SAMPLE");
			return;
		}
		popup.setPopup(isSucceeded);
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the scene's popups one at a time. A new popup sends the one on screen out (moveOutAuto);
/// one that is only hidden comes back after the popups queued before it. Sub-popups show and
/// close with their main popup. Every popup reports to this object by SendMessage.
/// </summary>
public class PopupManager : MonoBehaviour {
	/// <summary>
	/// Searches the scene on every access; the scene's own manager (intro, map or game) answers.
	/// </summary>
	public static PopupManager sharedManager {
		get {
			return FindObjectOfType(typeof(PopupManager)) as PopupManager;
		}
	}

	/// <summary>
	/// Set by the start popup just before it closes; when it is destroyed with a stage set, the game
	/// starts.
	/// </summary>
	public MapData selectedMapData;
	public bool gameStarted;

	// waiting popups, the first one is shown next
	private List<PopupBase> popupQueue = new List<PopupBase>();
	// the popup on screen (or moving in)
	private PopupBase currentPopup;
	private bool hasCurrentPopup;
	// the popup moving out to make room; the next one waits until it is gone
	private PopupBase leavingPopup;
	private bool hasLeavingPopup;
	private Dictionary<PopupBase, List<PopupBase>> subPopupDic = new Dictionary<PopupBase, List<PopupBase>>();

	public void addPopupInQueue(PopupBase _popup) {
		_popup.messageReceiver = gameObject;
		popupQueue.Add(_popup);

		if (hasCurrentPopup && currentPopup == null) {
			setCurrentPopup(null);
		}

		if (hasCurrentPopup) {
			// The popup on screen leaves first; popupMovedOut or popupDestroyed shows the next one.
			PopupBase current = currentPopup;
			setCurrentPopup(null);
			setLeavingPopup(current);

			// A popup that leaves for good takes its sub-popups along (popupCalledMoveOutForDestroy);
			// the ones of a popup that only hides hide with it.
			current.moveOutAuto();
			moveOutSubPopups(current, false);
		} else {
			showNextPopup();
		}
	}

	public void addSubPopup(PopupBase _subPopup, PopupBase _mainPopup) {
		_subPopup.messageReceiver = gameObject;

		List<PopupBase> subList;
		if (!subPopupDic.TryGetValue(_mainPopup, out subList)) {
			subList = new List<PopupBase>();
			subPopupDic.Add(_mainPopup, subList);
		}
		subList.Add(_subPopup);

		// A sub-popup of the popup on screen shows at once; otherwise it waits for its main.
		if (hasCurrentPopup && currentPopup == _mainPopup) {
			_subPopup.moveIn();
		}
	}

	void Update() {
		// A popup destroyed without moving out (Destroy on its object) gives its place up here.
		if (hasLeavingPopup && leavingPopup == null) {
			setLeavingPopup(null);
			showNextPopup();
		}
		if (hasCurrentPopup && currentPopup == null) {
			setCurrentPopup(null);
			showNextPopup();
		}
	}

	private void setCurrentPopup(PopupBase _popup) {
		currentPopup = _popup;
		hasCurrentPopup = (_popup != null);
	}

	private void setLeavingPopup(PopupBase _popup) {
		leavingPopup = _popup;
		hasLeavingPopup = (_popup != null);
	}

	private void showNextPopup() {
		if (hasCurrentPopup || hasLeavingPopup) {
			return;
		}

		while (popupQueue.Count > 0) {
			PopupBase next = popupQueue[0];
			popupQueue.RemoveAt(0);

			// skips popups destroyed while they waited
			if (next == null) {
				continue;
			}

			setCurrentPopup(next);
			next.moveIn();

			List<PopupBase> subList;
			if (subPopupDic.TryGetValue(next, out subList)) {
				foreach (PopupBase sub in subList.ToArray()) {
					if (sub != null) {
						sub.moveIn();
					}
				}
			}
			return;
		}
	}

	private void moveOutSubPopups(PopupBase _mainPopup, bool _destroy) {
		List<PopupBase> subList;
		if (!subPopupDic.TryGetValue(_mainPopup, out subList)) {
			return;
		}

		if (_destroy) {
			subPopupDic.Remove(_mainPopup);
		}

		foreach (PopupBase sub in subList.ToArray()) {
			if (sub == null) {
				continue;
			}

			if (_destroy) {
				sub.moveOut(true);
			} else {
				sub.moveOutAuto();
			}
		}
	}

	private void removeSubPopup(PopupBase _subPopup) {
		foreach (List<PopupBase> subList in subPopupDic.Values) {
			subList.Remove(_subPopup);
		}
	}

	void popupAppeared(PopupBase _popup) {
		CGLog.Normal("PopupManager : " + _popup + " appeared");
	}

	/// <summary>
	/// A hidden popup goes back into the queue behind the popups that sent it out.
	/// </summary>
	void popupMovedOut(PopupBase _popup) {
		if (hasLeavingPopup && leavingPopup == _popup) {
			setLeavingPopup(null);
			popupQueue.Add(_popup);
			showNextPopup();
		}
	}

	/// <summary>
	/// Sent when a popup starts moving out to be destroyed: its sub-popups close with it, and it
	/// leaves the queue.
	/// </summary>
	void popupCalledMoveOutForDestroy(PopupBase _popup) {
		if (hasCurrentPopup && currentPopup == _popup) {
			setCurrentPopup(null);
			setLeavingPopup(_popup);
		}

		popupQueue.Remove(_popup);
		removeSubPopup(_popup);
		moveOutSubPopups(_popup, true);
	}

	protected virtual void popupDestroyed(PopupBase _popup) {
		popupQueue.Remove(_popup);
		removeSubPopup(_popup);
		subPopupDic.Remove(_popup);

		bool wasOnScreen = (hasLeavingPopup && leavingPopup == _popup) || (hasCurrentPopup && currentPopup == _popup);
		if (hasLeavingPopup && leavingPopup == _popup) {
			setLeavingPopup(null);
		}
		if (hasCurrentPopup && currentPopup == _popup) {
			setCurrentPopup(null);
		}

		// The start popup closed by its start button leaves the stage set: the game starts.
		if ((_popup.GetType() == typeof(GameStartPopup) || _popup.GetType() == typeof(WickedStageGameStartPopup))
			&& selectedMapData != null && !gameStarted) {
			gameStarted = true;

			GameManager.Instance.startGame();
			SceneTransformManager.moveScene("game");
			return;
		}

		if (wasOnScreen) {
			showNextPopup();
		}
	}
}

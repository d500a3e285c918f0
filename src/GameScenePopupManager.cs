/*
 * Extends the game scene's popup manager with reactions to particular popups closing and keeps at
 * most one tutorial tip popup at a time. When a game-start popup closes, the timer is reset before
 * the base handling runs, and afterwards the scene returns to the map if the game never started.
 * Closing the buy-more-chance popup tells the item UI manager whether play fails or continues.
 * Closing a tip pulls the next queued tile from the save manager, and the game stops once that
 * queue is empty.
 */
using UnityEngine;

public class GameScenePopupManager : PopupManager {
	#region SINGLETON
	public static GameScenePopupManager sharedManager {
		get {
			// Searches the scene on every access instead of caching, so each call does a
			// scene-wide lookup and yields null when no instance exists.
			return FindObjectOfType(typeof(GameScenePopupManager)) as GameScenePopupManager;
		}
	}
	#endregion

	public TutorialTipPopup tipPopupSample;
	public TutorialTipPopup tipPopup;
	public UIPanel commonUIPanel;

	protected override void popupDestroyed(PopupBase _popup) {
		// Exact type comparisons: a subclass of these popups matches none of these branches.
		if (_popup.GetType() == typeof(GameStartPopup)) {
			GameManager.Instance.resetTimer();
		} else if (_popup.GetType() == typeof(WickedStageGameStartPopup)) {
			GameManager.Instance.resetTimer();
		}

		base.popupDestroyed(_popup);

		if (_popup.GetType() == typeof(GameStartPopup)) {
			if (!gameStarted) {
				SceneTransformManager.moveScene("map new");
			}
		} else if (_popup.GetType() == typeof(WickedStageGameStartPopup)) {
			if (!gameStarted) {
				SceneTransformManager.moveScene("map new");
			}
		} else if (_popup.GetType() == typeof(BuyMoreChancePopup)) {
			GameSceneItemUIManager itemManager = FindObjectOfType(typeof(GameSceneItemUIManager)) as GameSceneItemUIManager;
			if (itemManager != null) {
				BuyMoreChancePopup itemPopup = _popup as BuyMoreChancePopup;
				// The chosen name is dispatched with SendMessage, and the purchased SKU is stored
				// on the item manager before the message is sent.
				string method = (itemPopup.isItemBought == false) ? "gameFailed" : "gameContinued";
				if (itemPopup.isItemBought) {
					itemManager.purchasedItemEtcSkuKey = itemPopup.purchasedSkuKey;
				}

				itemManager.SendMessage(method);
			}
		}
	}

	public TutorialTipPopup makeBombMakeTipPopup(Tile _t) {
		//make Tip Popup
		if (tipPopup != null) {
			return tipPopup;
		}

		GameObject obj = NGUITools.AddChild(this.gameObject, tipPopupSample.gameObject);
		TutorialTipPopup tp = obj.GetComponent<TutorialTipPopup>();
		if (tp != null) {
			tp.animationStartFromTile(_t, this.gameObject);
			tipPopup = tp;			
			return tp;
		}

		return tp;
	}

	public bool tipPopupLoaded {
		get {
			return (tipPopup != null);
		}
	}

	void smallPopupClosed(TutorialTipPopup _popup) {
		// Destroys the stored tipPopup rather than the argument, and clears it so the next
		// makeBombMakeTipPopup call builds a new one.
		Destroy(tipPopup.gameObject);
		tipPopup = null;

		Tile t = ProcessSaveManager.sharedManager.popTipShowQueue();
		if (t != null) {
			makeBombMakeTipPopup(t);
		} else {
			GameManager.Instance.gameStatus = EGameStatus.Stopped;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Start popup of a wicked stage: shows the stage's goal, starts the stage as GameStartPopup does,
/// and fills its invite slots with the friends a Facebook request was sent to.
/// </summary>
public class WickedStageGameStartPopup : PopupNormalBig {
	public UILabel stageLabel;
	public UILabel goalLabel;
	public FacebookFriendInviteButton[] inviteButtons;

	private MapData mData;

	public void setMapData(MapData _m) {
		mData = _m;

		stageLabel.text = (_m.GetIndex() + 1).ToString();
		goalLabel.text = Utility.modeString(_m, true, false);
	}

	private void startButtonClicked() {
		// Play is allowed when the hearts left after paying are zero or more, or with unlimited life.
		if (UserDataManager.Instance.currentHeart - mData.getHeart() >= 0 || UserDataManager.Instance.useUnlimitedLife) {
			PopupManager popupManager = messageReceiver == null ? null : messageReceiver.GetComponent<PopupManager>();
			if (popupManager != null) {
				popupManager.selectedMapData = mData;
			} else {
				CGLog.Warning("CANNOT FIND PopupManager");
			}

			WickedStageManager wickedStageManager = FindObjectOfType(typeof(WickedStageManager)) as WickedStageManager;
			if (wickedStageManager != null) {
				wickedStageManager.gameStarted();
			}

			moveOut(true);
		} else {
			MapSceneManager mapSceneManager = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
			if (mapSceneManager != null) {
				mapSceneManager.setEnergyPopupVisible(true);
			} else {
				StaminaPopup.MakeStaminaPopup();
			}
		}
	}

	private void cancelButtonClicked() {
		WickedStageManager wickedStageManager = FindObjectOfType(typeof(WickedStageManager)) as WickedStageManager;
		if (wickedStageManager != null) {
			wickedStageManager.startButtonMoveOut(false);
		} else {
			moveOut(true);
		}
	}

	/// <summary>
	/// Called by an empty invite slot: sends a Facebook request, logging in first if needed.
	/// </summary>
	public void inviteButtonClicked() {
		if (!FBManager.sharedManager.IsLogin()) {
			FBManager.sharedManager.Login();
			return;
		}

		string title = Localization.Get("fb_request_invite_title");
		string message = Localization.Get("fb_request_invite_desc");

		FB.AppRequest(
			message,
			null,
			null,
			null,
			null,
			string.Empty,
			title,
			FacebookAppRequestCallback
		);
	}

	protected void FacebookAppRequestCallback(IAppRequestResult result) {
		if (!string.IsNullOrEmpty(result.Error)) {
			CGLog.Warning("Error Response:\n" + result.Error);
			return;
		}
		if (result.Cancelled || result.To == null) {
			return;
		}

		// Each friend the request went to takes the next empty slot.
		int slot = 0;
		foreach (string to in result.To) {
			while (slot < inviteButtons.Length && inviteButtons[slot].IsSendInvitation()) {
				slot++;
			}
			if (slot >= inviteButtons.Length) {
				break;
			}

			inviteButtons[slot].setInvitationInfo(to);
		}
	}
}

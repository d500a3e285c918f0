using UnityEngine;

/// <summary>
/// Message popup with a title, a message and an OK button. Closing it posts AlertPopupClosed; a
/// callback key set by the opener goes along in the notification's userInfo with its value.
/// </summary>
public class GameAlertPopup : PopupNormalBig {
	public UILabel labelTitle;
	public UILabel labelMessage;
	public GameObject objectCharacter;

	public string callbackParamKey;
	public string callbackParamValue;

	public void setTitle(string _title) {
		labelTitle.text = _title;
	}

	public void setMessage(string _message) {
		labelMessage.text = _message;
	}

	public void ShowCharacter(bool _show) {
		if (objectCharacter != null) {
			objectCharacter.SetActive(_show);
		}
	}

	public void okButtonClicked() {
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = Message.AlertPopupClosed;
		if (!string.IsNullOrEmpty(callbackParamKey)) {
			notification.userInfo[callbackParamKey] = callbackParamValue;
		}
		SceneSingleton<NotificationCenter>.Instance.PostNotification(notification);

		moveOut(true);
	}
}

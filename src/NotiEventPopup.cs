using UnityEngine;

/// <summary>
/// Notice of a stage event, shown on the map when the marker reaches the event's stage. Closing it
/// marks the event as seen, so it shows once, and gives the map back its input.
/// </summary>
public class NotiEventPopup : PopupNormalBig {
	public UILabel titleLabel;
	public UILabel descLabel;

	private StageEventData mEventData;

	public void setStageEventData(StageEventData _data) {
		mEventData = _data;

		titleLabel.text = Localization.Get(_data.title);
		descLabel.text = Localization.Get(_data.desc);
	}

	private void okButtonClicked() {
		if (mEventData != null) {
			UserDataManager.Instance.addConfirmEventPopupCache(mEventData.index);
		}

		MapPlateDraggable dragger = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
		if (dragger != null) {
			dragger.notiEventPopupClosed();
		}

		moveOut(true);
	}
}

/*
 * Click handler that wipes saved player data by category. MapString clears map progress, level
 * experience, logs, score, unlocked tickets and the event-popup cache, then refreshes the map view
 * if one exists; HeartString clears only heart data.
 */
using UnityEngine;

public class ResetButton : MonoBehaviour {
	
	public EResetType resetType;
	private void OnClick() {
		switch (resetType) {
		case EResetType.MapString:
			GameDataManager.Instance.resetSavedMap();
			UserDataManager.Instance.resetLevelExp();
			DataLogManager.sharedManager.reset();
			UserDataManager.Instance.resetScore();
			ProcessSaveManager.sharedManager.resetTicketUnlocked();
			UserDataManager.Instance.resetConfirmEventPopupCache();
			
			MapPlateDraggable mapDrag = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
			if (mapDrag != null) {
				mapDrag.resetButtons();
				mapDrag.resetTicketButtons();
				mapDrag.resetFogPosition();
			}
			break;
		case EResetType.HeartString:
			UserDataManager.Instance.resetHeartData();
			break;
		}
	}
}

using UnityEngine;

/// <summary>
/// Tells the player that there is no network connection; SurveyButton opens it.
/// </summary>
public class ReachabilityPopup : PopupNormalBig {
	private void okButtonClicked() {
		moveOut(true);
	}
}

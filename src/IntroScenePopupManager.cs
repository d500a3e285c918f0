/*
 * Popup manager for the intro scene, found by a scene search on every sharedManager access.
 */
using UnityEngine;

public class IntroScenePopupManager : PopupManager
{
	public static IntroScenePopupManager sharedManager	{ get { return FindObjectOfType(typeof(IntroScenePopupManager)) as IntroScenePopupManager; } }

	protected override void popupDestroyed(PopupBase _popup)
	{
		base.popupDestroyed(_popup);
	}
}

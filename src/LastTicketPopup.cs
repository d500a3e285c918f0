/*
 * Popup that plays the appear sound when it initialises. On OK it notifies the scene's
 * MapPlateDraggable, if one exists, then moves out.
 */
using UnityEngine;

/// <summary>
/// Last ticket popup.
/// </summary>
public class LastTicketPopup : PopupNormalBig
{
	protected override void initPopup()
	{
        base.initPopup();

        MapSceneSound.Play.playSound(EMapSceneSound.PopupAppear);
    }

	void okButtonClicked()
	{
		MapPlateDraggable dragger = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
		if (dragger != null)
		{
			dragger.notiEventPopupClosed();
		}
		
		moveOut(true);
	}
}

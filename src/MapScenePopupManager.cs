/*
 * Extends the shared popup manager so that, after the base handling of a destroyed popup, the map
 * plate reacts to which popup closed. Matching compares the exact runtime type, so subclasses of
 * the listed popups fall through every branch. Start, wicked-stage start and stage-rank popups
 * resume the plate only while gameStarted is false. Level-up and ticket-buy popups resume it
 * regardless, while daily bonus, invite and purchase-event popups are handed to the plate's
 * NextGameInitialPopop. A ticket-unlocked popup triggers ticketUnlocked.
 */
using UnityEngine;

public class MapScenePopupManager : PopupManager 
{

    /// <summary>
    /// Searches the scene on every access instead of caching, so it returns null when no such
    /// manager is present.
    /// </summary>
    public static MapScenePopupManager sharedManager
    {
        get
        {
            return GameObject.FindObjectOfType(typeof(MapScenePopupManager)) as MapScenePopupManager;
        }
    }

    protected override void popupDestroyed(PopupBase _popup)
    {
        // Base handling runs first; each branch then looks the plate up again and skips the call
        // when no plate exists.
        base.popupDestroyed(_popup);

        if (_popup.GetType() == typeof(GameStartPopup) && !gameStarted) {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.gameResume();
            }
        }
        else if (_popup.GetType() == typeof(WickedStageGameStartPopup) && !gameStarted) {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.gameResume();
            }
        }
        else if (_popup.GetType() == typeof(StageRankPopup) && !gameStarted) {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.gameResume();
            }
        }
        else if (_popup.GetType() == typeof(LevelUpPopup)) {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.gameResume();
            }
        }
        else if (_popup.GetType() == typeof(TicketBuyPopup)) {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.gameResume();
            }
        }
        else if (_popup.GetType() == typeof(DailyBonusPopup)) {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.NextGameInitialPopop(_popup);
            }
        }
        else if (_popup.GetType() == typeof(TicketUnlockedPopup)) {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.ticketUnlocked();
            }
        }
        else if (_popup.GetType() == typeof(InviteFriendsPopup))
        {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.NextGameInitialPopop(_popup);
            }
        }
        else if (_popup.GetType() == typeof(PurchaseEventPopup))
        {
            MapPlateDraggable mapPlate = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            if (mapPlate != null) {
                mapPlate.NextGameInitialPopop(_popup);
            }
        }
    }
}

using UnityEngine;

/// <summary>
/// First-purchase event popup, the last of the map's start popups. MapPlateDraggable does not
/// open it at present (makeFirstPurchaseEventPopup answers false); MapScenePopupManager resumes the
/// map when it is destroyed.
/// </summary>
public class PurchaseEventPopup : PopupNormalBig {
}

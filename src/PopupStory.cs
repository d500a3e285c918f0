using UnityEngine;

/// <summary>
/// Story popup of the map. MapPlateDraggable keeps a sample of it but opens none.
/// </summary>
public class PopupStory : PopupNormalBig {
}

using UnityEngine;

/// <summary>
/// The item object TileManager keeps in itemShowingObject while a colour remove item is
/// shown on the board.
/// </summary>
public class ColorRemoveItemObject : MonoBehaviour {
}

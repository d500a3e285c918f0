using UnityEngine;

/// <summary>
/// Rides on the sprite that flies out of an opened treasure to the cell it will turn into
/// destType; TileManager reads the target cell and the progress from it.
/// </summary>
public class TileTreasureOpener : MonoBehaviour {
	public int row;
	public int col;
	public ETileType destType;
	public ETreasureOpenerStatus status;
}

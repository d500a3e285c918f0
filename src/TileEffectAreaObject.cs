using UnityEngine;

/// <summary>
/// An effect laid over one board cell (the cauldron's swallowing area). TileManager sizes it
/// from centerSprite to the tile, then aimStart puts it on the cell.
/// </summary>
public class TileEffectAreaObject : MonoBehaviour {
	public UISprite centerSprite;

	public void aimStart(int _row, int _col) {
		gameObject.transform.localPosition = Utility.PositionWithRowNCol(_row, _col);

		// Drawn above the tiles and the materials that fly into the cauldron.
		if(centerSprite != null) {
			centerSprite.depth = 30;
			centerSprite.alpha = 1f;
		}
	}
}

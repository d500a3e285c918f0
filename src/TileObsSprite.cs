using UnityEngine;

/// <summary>
/// Draws the obstacle layer of a tile (the tile's oSprite). Obstacle types (101..200) are
/// "obs_" and the type number, with the hits left added for obstacles that take several;
/// every other type hides the layer.
/// </summary>
public class TileObsSprite : MonoBehaviour {

	public UISprite sp;

	public static string obsSrc(ETileType _type) {
		return "obs_" + ((int)_type).ToString();
	}

	public void setTileObsTexture(ETileType _type, int _count) {
		if((int)_type > 100 && (int)_type < 201) {
			string name = obsSrc(_type);
			if(_count > 1) {
				name += "_" + _count.ToString();
			}
			sp.alpha = 1.0f;
			sp.spriteName = name;
			sp.width = GameManager.Instance.tileWidth;
			sp.height = GameManager.Instance.tileHeight;
			sp.depth = 11;
		}else {
			sp.alpha = 0.0f;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One match found by TileManager.clearTile: the tiles of a run of three or more and the
/// runs merged into it, the bomb the match makes and the tile that becomes that bomb.
/// A run that crosses the match makes an L, T or + shape, which gives Bomb_M6.
/// </summary>
public class TileMatchMaker {

	public List<Tile> mergeTiles;
	public ETileType bombType;
	public Tile bombTile;

	private EMovingDirection mDirection;

	/// <summary>
	/// Keeps a copy of the run: the caller clears and reuses its list.
	/// </summary>
	public TileMatchMaker(List<Tile> _tiles, EMovingDirection _d) {
		mergeTiles = new List<Tile>(_tiles);
		mDirection = _d;
		bombType = ETileType.Normal;
		bombTile = null;
	}

	public EMovingDirection direction {
		get {
			return mDirection;
		}
	}

	public bool HasTile(Tile _t) {
		return mergeTiles.Contains(_t);
	}

	/// <summary>
	/// Adds the tiles of a run crossing this match that it lacks (TileManager merges only a
	/// run that shares a tile). The crossing tile becomes the bomb tile and the match turns
	/// into Bomb_M6 where the map allows it (a run of six or more keeps Bomb_Clear, and an
	/// egg's result is kept as it is).
	/// </summary>
	public void Merge(List<Tile> _tiles, EMovingDirection _d) {
		Tile crossTile = null;

		foreach(Tile t in _tiles) {
			if(mergeTiles.Contains(t)) {
				if(crossTile == null) {
					crossTile = t;
				}
			}else {
				mergeTiles.Add(t);
			}
		}

		// The runs cross, so the match now spans both directions.
		mDirection = EMovingDirection.Both;

		// An egg turns into its next stage whatever the shape is.
		if(bombType == ETileType.EggLizard || bombType == ETileType.Lizard) {
			return;
		}

		if(bombType == ETileType.Bomb_Clear || _tiles.Count >= 6) {
			bombType = ETileType.Bomb_Clear;
		}else if(GameManager.mapData.isBombAppear(ETileType.Bomb_M6)) {
			bombType = ETileType.Bomb_M6;
		}

		bombTile = crossTile;
	}
}

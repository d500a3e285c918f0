using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the cauldron tiles of the board by their id. A bomb next to a cauldron is fed to it;
/// two bombs make the cauldron's combined bomb (TileCauldronComponent).
/// </summary>
public class CauldronManager : MonoBehaviour {

	/// <summary>
	/// Incremented before each read, so the first id handed out is 1; a tile's CauldronID of 0
	/// means no cauldron.
	/// </summary>
	int mCauldronIndex;
	public int cauldronIndex {
		get {
			return ++mCauldronIndex;
		}
	}

	Dictionary<int, Tile> cauldronDic = new Dictionary<int, Tile>();

	public void add(Tile _t) {
		int id = _t.CauldronID;
		if(id <= 0) {
			return;
		}
		if(_t.getTileType() != ETileType.Cauldron) {
			return;
		}
		cauldronDic[id] = _t;
	}

	public void remove(Tile _t) {
		int removeKey = 0;
		foreach(KeyValuePair<int, Tile> pair in cauldronDic) {
			if(pair.Value == _t) {
				removeKey = pair.Key;
				break;
			}
		}
		if(removeKey > 0) {
			cauldronDic.Remove(removeKey);
		}
	}

	/// <summary>
	/// Feeds the bomb to the cauldron and returns what the cauldron now makes: the bomb
	/// itself after one, the combined bomb after two, Invalid if _cauldron is none.
	/// </summary>
	public ETileType combine(Tile _cauldron, Tile _bomb) {
		return _cauldron.CombineToCauldron(_bomb);
	}

	/// <summary>
	/// A cauldron on one of the four cells beside (_row, _col), or null.
	/// </summary>
	public Tile GetNearCaldron(int _row, int _col) {
		foreach(Tile t in cauldronDic.Values) {
			if(t == null || t.getTileType() != ETileType.Cauldron) {
				continue;
			}
			int dRow = Mathf.Abs(t.getRow() - _row);
			int dCol = Mathf.Abs(t.getCol() - _col);
			if(dRow + dCol == 1) {
				return t;
			}
		}
		return null;
	}
}

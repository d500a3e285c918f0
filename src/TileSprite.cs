using UnityEngine;

/// <summary>
/// Picks the base sprite of a tile (the tile's tSprite) from its colour and type: plain
/// blocks are "block_" and the colour number, bombs and explosives have names of their own,
/// and a decayed tile adds "_decay". Crown, time bomb, cauldron and marble tiles have their
/// own setters.
/// </summary>
public class TileSprite : MonoBehaviour {

	public UISprite sp;

	/// <summary>
	/// The sprite of a type shown without a tile colour, as on buttons and targets.
	/// </summary>
	public static string GetTileSpriteName(ETileType _type) {
		return GetTileSpriteName(ETileColor.Invalid, _type, false, false);
	}

	public static string GetTileSpriteName(ETileColor _color, ETileType _type, bool _isOthersBomb, bool _decayed = false) {
		string name = typeSpriteName(_color, _type);

		if(_isOthersBomb) {
			name += "_enemy";
		}
		if(_decayed) {
			name += "_decay";
		}
		return name;
	}

	static string colorSpriteName(ETileColor _color) {
		switch(_color) {
		case ETileColor.Gold:		return "block_gold";
		case ETileColor.Grey:		return "block_grey";
		case ETileColor.Block:		return "block_block";
		case ETileColor.Egg:		return "block_egg";
		case ETileColor.EggLizard:	return "block_egg_lizard";
		}
		if(_color < 0 || _color >= ETileColor.Egg) {
			return "block_0";
		}
		return "block_" + ((int)_color).ToString();
	}

	/// <summary>
	/// Bombs made from a coloured run keep the colour in their name ("bomb_m4_3"); the others
	/// have one sprite each.
	/// </summary>
	static string typeSpriteName(ETileColor _color, ETileType _type) {
		string colorSuffix = string.Empty;
		if(_color >= 0 && _color < ETileColor.Egg) {
			colorSuffix = "_" + ((int)_color).ToString();
		}

		switch(_type) {
		case ETileType.Bomb_M4:							return "bomb_m4" + colorSuffix;
		case ETileType.Bomb_M5:							return "bomb_m5" + colorSuffix;
		case ETileType.Bomb_M6:							return "bomb_m6" + colorSuffix;
		case ETileType.Bomb_Clear:						return "bomb_clear";
		case ETileType.Bomb_Special:					return "bomb_special";
		case ETileType.Bomb_Explosive_3COMBO:			return "bomb_exp_3combo";
		case ETileType.Bomb_Explosive_Chess:			return "bomb_exp_chess";
		case ETileType.Bomb_Explosive_CrossDiagonal:	return "bomb_exp_cross_diagonal";
		case ETileType.Bomb_Explosive_Clear:			return "bomb_exp_clear";
		case ETileType.Bomb_Explosive_7COMBO:			return "bomb_exp_7combo";
		case ETileType.Bomb_Explosive_5COMBO:			return "bomb_exp_5combo";
		case ETileType.Konbu:							return "bomb_konbu";
		case ETileType.Explosive_Hor:					return "exp_hor";
		case ETileType.Explosive_Ver:					return "exp_ver";
		case ETileType.Explosive_3COMBO:				return "exp_3combo";
		case ETileType.Explosive_CrossDiagonal:			return "exp_cross_diagonal";
		case ETileType.Explosive_Chess:					return "exp_chess";
		case ETileType.Explosive_5COMBO:				return "exp_5combo";
		case ETileType.Explosive_7COMBO:				return "exp_7combo";
		case ETileType.Egg:								return "block_egg";
		case ETileType.EggLizard:						return "block_egg_lizard";
		case ETileType.Lizard:							return "block_lizard";
		case ETileType.TimeBomb:						return "timebomb" + colorSuffix;
		case ETileType.Cauldron:						return "cauldron";
		case ETileType.Gem:								return "block_gem";
		}
		return colorSpriteName(_color);
	}

	public void SetTileSprite(ETileColor _color, ETileType _type, bool _isOthersBomb, bool _decayed) {
		setSprite(GetTileSpriteName(_color, _type, _isOthersBomb, _decayed));
	}

	/// <summary>
	/// A crown shows its ID and how many hits are left.
	/// </summary>
	public void SetDwarfSprite(ETileColor _color, int _dwarfID, int _dwarfCount) {
		setSprite("dwarf_" + _dwarfID.ToString() + "_" + _dwarfCount.ToString());
	}

	/// <summary>
	/// A time bomb is drawn in its tile colour; the last three moves use a warning sprite.
	/// </summary>
	public void SetTimeBombSprite(ETileColor _color, int _timeBombID, int _countdown) {
		string name = GetTileSpriteName(_color, ETileType.TimeBomb, false, false);
		if(_countdown <= 3) {
			name += "_warning";
		}
		setSprite(name);
	}

	/// <summary>
	/// An empty cauldron (Invalid) shows the pot alone, otherwise the pot with the bomb it
	/// would make.
	/// </summary>
	public void SetCauldronSprite(ETileType _combineBomb) {
		string name = "cauldron";
		if(_combineBomb != ETileType.Invalid) {
			name += "_" + GetTileSpriteName(_combineBomb);
		}
		setSprite(name);
	}

	public void SetMarbleTileSprite(int _blockID) {
		setSprite("marble_" + _blockID.ToString());
	}

	/// <summary>
	/// Only the name changes: Tile sizes the sprite and its animations resize it.
	/// </summary>
	void setSprite(string _name) {
		sp.spriteName = _name;
	}
}

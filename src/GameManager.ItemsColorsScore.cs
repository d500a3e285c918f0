using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Items, tile colours, combo phases, score and the board's geometry.
/// </summary>
public partial class GameManager
{
	// items chosen or used in this play
	private Dictionary<EItemType, EItemStatus> itemDic;

	private List<ETileColor> bannedColorList;

	// combo: phases counted since a move started, the score they made, and the explosive they earned
	public int phaseCount;
	public int phaseScore;
	public ETileType currentExplosiveType;

	private int mScore;

	#region ITEM
	/// <summary>
	/// Listeners get itemAction for every change: TileManager spends a Ready item (useItem) and
	/// acts on a Used one.
	/// </summary>
	public void setItemTypeNStatus(EItemType _type, EItemStatus _status)
	{
		if(_status == EItemStatus.NotThere)
		{
			itemDic.Remove(_type);
		}
		else
		{
			itemDic[_type] = _status;
		}

		foreach(IGameManager listener in listeners)
		{
			listener.itemAction(_type, _status);
		}
	}

	public void readyItem(EItemType _type)
	{
		setItemTypeNStatus(_type, EItemStatus.Ready);
	}

	/// <summary>
	/// Spends a chosen item; false when it was not chosen or is already used.
	/// </summary>
	public bool useItem(EItemType _type)
	{
		EItemStatus status;
		if(!itemDic.TryGetValue(_type, out status))
		{
			return false;
		}

		if(status != EItemStatus.Stocked && status != EItemStatus.Ready)
		{
			return false;
		}

		setItemTypeNStatus(_type, EItemStatus.Used);
		return true;
	}

	public List<EItemType> getItemsByStatus(EItemStatus _status)
	{
		List<EItemType> items = new List<EItemType>();
		foreach(KeyValuePair<EItemType, EItemStatus> pair in itemDic)
		{
			if(pair.Value == _status)
			{
				items.Add(pair.Key);
			}
		}
		return items;
	}

	public void clearItemDic()
	{
		itemDic.Clear();
	}
	#endregion ITEM

	#region COLOR
	private void resetColors()
	{
		bannedColorList.Clear();
	}

	public void addBannedColor(ETileColor _color)
	{
		if(!bannedColorList.Contains(_color))
		{
			bannedColorList.Add(_color);
		}
	}

	public bool isColorBanned(ETileColor _color)
	{
		return bannedColorList.Contains(_color);
	}

	/// <summary>
	/// A colour among the stage's first colorCount colours that is not banned.
	/// </summary>
	public ETileColor MakeRandomColor()
	{
		int colorCount = mapData.getColorCount();
		List<ETileColor> colors = new List<ETileColor>();
		for(int i = 0; i < colorCount; i++)
		{
			ETileColor color = (ETileColor)i;
			if(!isColorBanned(color))
			{
				colors.Add(color);
			}
		}

		if(colors.Count <= 0)
		{
			CGLog.Warning("EVERY COLOR BANNED " + colorCount);
			return (ETileColor)Random.Range(0, colorCount);
		}

		return colors[Random.Range(0, colors.Count)];
	}
	#endregion COLOR

	#region PHASE
	private void resetPhase()
	{
		phaseCount = 0;
		phaseScore = 0;
		currentExplosiveType = ETileType.Normal;
	}

	/// <summary>
	/// A move (swap or shot) starts a new phase count.
	/// </summary>
	public void startPhase()
	{
		phaseCount = 0;
		phaseScore = 0;
	}

	public void endPhase()
	{
		phaseCount = 0;
	}

	/// <summary>
	/// One more matching round in this move. Reaching a 3, 5 or 7 combo (the combo shown is one less
	/// than the phase count) earns that combo explosive, which TileManager puts on a new tile and
	/// then takes with resetExplosiveType.
	/// </summary>
	public void addPhase()
	{
		phaseCount++;

		int combo = phaseCount - 1;
		if(combo == 3)
		{
			currentExplosiveType = ETileType.Explosive_3COMBO;
		}
		else if(combo == 5)
		{
			currentExplosiveType = ETileType.Explosive_5COMBO;
		}
		else if(combo == 7)
		{
			currentExplosiveType = ETileType.Explosive_7COMBO;
		}

		foreach(IGameManager listener in listeners)
		{
			listener.phaseCountAdded(1, phaseCount, currentExplosiveType);
		}
	}

	public void resetExplosiveType()
	{
		currentExplosiveType = ETileType.Normal;
	}
	#endregion PHASE

	#region SCORE
	private void resetScore()
	{
		mScore = 0;
	}

	public int getScore()
	{
		return mScore;
	}

	/// <summary>
	/// After a win the success ending still scores; the saved best score follows it.
	/// </summary>
	public void addScore(int _score)
	{
		mScore += _score;
		phaseScore += _score;

		foreach(IGameManager listener in listeners)
		{
			listener.addScore(_score, mScore);
		}

		if(mIsSucceeded && mapData.getStageType() != EStageType.WickedStage && mapData.getStageType() != EStageType.EventStage)
		{
			UserDataManager.Instance.saveScore(mapData.GetIndex(), mScore);
		}
	}
	#endregion SCORE

	#region BOARD
	// boards up to 9 x 9 keep one tile size; larger boards shrink it
	private const int MIN_BOARD_TILE_COUNT = 9;
	// window width used while no UIRoot gives one
	private const float DEFAULT_WINDOW_WIDTH = 480f;

	/// <summary>
	/// Square tiles sized so the longer side of the board, plus half a tile of frame on each side,
	/// fits the window's width.
	/// </summary>
	private int tileSide
	{
		get
		{
			float width = Utility.WindowSize.x;
			if(width <= 0f)
			{
				width = DEFAULT_WINDOW_WIDTH;
			}

			int count = MIN_BOARD_TILE_COUNT;
			if(mapData != null)
			{
				count = Mathf.Max(count, Mathf.Max(mapData.getRow(), mapData.getCol()));
			}
			return (int)(width / (count + 1));
		}
	}

	public int tileWidth
	{
		get{	return tileSide;	}
	}

	public int tileHeight
	{
		get{	return tileSide;	}
	}

	/// <summary>
	/// Tile size, z 1 so it also serves as a scale.
	/// </summary>
	public Vector3 GetTileSize()
	{
		return new Vector3(tileWidth, tileHeight, 1f);
	}

	/// <summary>
	/// Centre of cell (0,0). The board is centred on the board object; rows run along x and
	/// columns along y (Utility.PositionWithRowNCol).
	/// </summary>
	public Vector3 GetTileStartPosition()
	{
		Vector3 size = GetTileSize();
		float x = -(mapData.getRow() - 1) * size.x * 0.5f;
		float y = -(mapData.getCol() - 1) * size.y * 0.5f;
		return new Vector3(x, y, 0f);
	}

	/// <summary>
	/// Lower-left corner of the board: Utility.RowNCol truncates positions against it.
	/// </summary>
	public Vector3 getTileAreaPosition()
	{
		Vector3 size = GetTileSize();
		Vector3 start = GetTileStartPosition();
		return new Vector3(start.x - size.x * 0.5f, start.y - size.y * 0.5f, 0f);
	}

	public Vector3 getTileAreaSize()
	{
		Vector3 size = GetTileSize();
		return new Vector3(mapData.getRow() * size.x, mapData.getCol() * size.y, 0f);
	}
	#endregion BOARD
}

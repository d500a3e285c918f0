using UnityEngine;

/// <summary>
/// One mission of a stage whose goal is AchieveMission (remove tiles of a colour), CollectSomething
/// or MakeExplosiveBomb (tiles of a type). GameManager builds one per entry of the stage's goal
/// data. A tile that is to count is first checked (checkCount) when it leaves the board and added to
/// currentCount when its flight reaches the goal panel.
/// An all-collection mission counts the tiles of its type still on the board instead: TileManager
/// sets maxCount to the number placed, and currentCount follows what is left.
/// </summary>
public class GameMissionChecker
{
	public EGameSuccessType successType;
	public ETileColor checkTileColor;
	public ETileType checkTileType;
	public bool allCollectionMission;
	public bool misssionHidden;
	public bool misssionEnable;

	public int maxCount;
	public int currentCount;
	public int checkCount;

	// AchieveMission: tiles of one colour
	public GameMissionChecker(ETileColor _color, StMissionInfo _info)
	{
		successType = EGameSuccessType.AchieveMission;
		checkTileColor = _color;
		checkTileType = ETileType.Invalid;
		allCollectionMission = false;
		misssionHidden = (_info.hidden != 0);
		misssionEnable = false;
		maxCount = _info.count;
		currentCount = 0;
		checkCount = 0;
	}

	// CollectSomething and MakeExplosiveBomb: tiles of one type. A non-zero third value of the goal
	// entry (temp) marks a mission to collect every tile of that type.
	public GameMissionChecker(EGameSuccessType _successType, ETileType _type, StMissionInfo _info)
	{
		successType = _successType;
		checkTileColor = ETileColor.Invalid;
		checkTileType = _type;
		allCollectionMission = (_info.temp != 0);
		misssionHidden = (_info.hidden != 0);
		misssionEnable = false;
		maxCount = _info.count;
		currentCount = 0;
		checkCount = 0;
	}

	public bool missionCleared
	{
		get{	return currentCount >= maxCount;	}
	}

	public void increaseMaxCount(int _count)
	{
		maxCount += _count;
	}

	/// <summary>
	/// True when the tile is what this mission wants and the mission still needs it.
	/// </summary>
	public bool isTarget(Tile _t)
	{
		if(_t == null || !misssionEnable || missionCleared)
		{
			return false;
		}

		if(successType == EGameSuccessType.AchieveMission)
		{
			return _t.getTileColor() == checkTileColor;
		}

		return _t.getTileType() == checkTileType;
	}

	/// <summary>
	/// Reserves one count for a tile on its way. False when the checked tiles already fill the
	/// mission. All-collection missions reserve nothing: the board count decides.
	/// </summary>
	public bool check()
	{
		if(allCollectionMission)
		{
			return true;
		}

		if(currentCount + checkCount >= maxCount)
		{
			return false;
		}

		checkCount++;
		return true;
	}

	/// <summary>
	/// Adds the checked counts; returns how many were added.
	/// </summary>
	public int addCheckedCount()
	{
		int added = checkCount;
		checkCount = 0;
		if(added <= 0)
		{
			return 0;
		}

		currentCount = Mathf.Min(currentCount + added, maxCount);
		return added;
	}

	/// <summary>
	/// For an all-collection mission: what was removed is the target less what is still on the board.
	/// </summary>
	public bool setRemainedCount(int _remained)
	{
		int count = Mathf.Max(maxCount - _remained, 0);
		if(count == currentCount)
		{
			return false;
		}

		currentCount = count;
		return true;
	}
}

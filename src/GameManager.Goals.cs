using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Goals of the stage: missions, marbles, shadows, dwarfs and mirrors, and the goal flights still
/// on their way to the goal panel.
/// </summary>
public partial class GameManager
{
	private List<GameMissionChecker> missionCheckerList;

	// shadows (RemoveShadow): their health in all and what was taken
	private int mMaxAlienCount;
	private int mRemovedAlienCount;

	// dwarfs (ShootDwarf)
	public int dwarfCount;
	public int reqDwarfCount;

	// mirrors (BreakMirror): broken mirrors are stored until their flight lands
	public int maxMirrorCount;
	private int mMirrorCount;
	private int mStoredMirrorCount;

	// marbles (GatherMarble), by marble ID
	private Dictionary<int, int> marbleMadeDic;
	private Dictionary<int, int> marbleGatheredDic;

	private int mPlayingEffectCount;

	/// <summary>
	/// Builds the counts of the stage's goal from its row.
	/// </summary>
	private void resetGoals()
	{
		mPlayingEffectCount = 0;

		mMaxAlienCount = 0;
		mRemovedAlienCount = 0;
		if(mapData.shadowCoordDataList != null)
		{
			// A shadow's id is its health.
			foreach(StCoordData c in mapData.shadowCoordDataList)
			{
				mMaxAlienCount += c.id;
			}
		}

		dwarfCount = 0;
		reqDwarfCount = 0;
		if(mapData.dwarfPositionList != null)
		{
			// A dwarf takes as many hits as its id, at least one (TileManager.makeTiles).
			foreach(StCoordData c in mapData.dwarfPositionList)
			{
				reqDwarfCount += (c.id > 1) ? c.id : 1;
			}
		}

		maxMirrorCount = mapData.maxMirrorCount;
		mMirrorCount = 0;
		mStoredMirrorCount = 0;

		marbleMadeDic.Clear();
		marbleGatheredDic.Clear();

		missionCheckerList.Clear();
		EGameSuccessType successType = mapData.firstSuccessType;
		if(successType == EGameSuccessType.AchieveMission && mapData.missionDictionary != null)
		{
			foreach(KeyValuePair<ETileColor, StMissionInfo> pair in mapData.missionDictionary)
			{
				missionCheckerList.Add(new GameMissionChecker(pair.Key, pair.Value));
			}
		}
		else if((successType == EGameSuccessType.CollectSomething || successType == EGameSuccessType.MakeExplosiveBomb) &&
				mapData.collectionMissionDictionary != null)
		{
			foreach(KeyValuePair<ETileType, StMissionInfo> pair in mapData.collectionMissionDictionary)
			{
				missionCheckerList.Add(new GameMissionChecker(successType, pair.Key, pair.Value));
			}
		}
		enableMissions();
	}

	/// <summary>
	/// True when the goal of that type is met.
	/// </summary>
	public bool getIsSucceeded(EGameSuccessType _successType)
	{
		switch(_successType)
		{
		case EGameSuccessType.OverScore:
			return mScore >= mapData.getScoreLimit(1);
		case EGameSuccessType.RemoveShadow:
			return getAlienCount() <= 0;
		case EGameSuccessType.ShootDwarf:
			return dwarfCount >= reqDwarfCount;
		case EGameSuccessType.GatherMarble:
			return allMarbleCleared();
		case EGameSuccessType.BreakMirror:
			return mMirrorCount >= maxMirrorCount;
		case EGameSuccessType.AchieveMission:
		case EGameSuccessType.CollectSomething:
		case EGameSuccessType.MakeExplosiveBomb:
			if(missionCheckerList.Count <= 0)
			{
				return false;
			}
			foreach(GameMissionChecker checker in missionCheckerList)
			{
				if(!checker.missionCleared)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	#region MISSION
	public List<GameMissionChecker> allMissionCheckers
	{
		get{	return missionCheckerList;	}
	}

	public List<GameMissionChecker> getGameMissionCheckerList()
	{
		return missionCheckerList;
	}

	public int maxTotalMissionCount
	{
		get
		{
			int total = 0;
			foreach(GameMissionChecker checker in missionCheckerList)
			{
				total += checker.maxCount;
			}
			return total;
		}
	}

	private int currentTotalMissionCount
	{
		get
		{
			int total = 0;
			foreach(GameMissionChecker checker in missionCheckerList)
			{
				total += Mathf.Min(checker.currentCount, checker.maxCount);
			}
			return total;
		}
	}

	/// <summary>
	/// True when an open mission wants this tile. With _check the tile is counted for that mission
	/// (it is added when its flight lands, addAllCheckedMission); without it only asked.
	/// </summary>
	public bool checkCanAchieveMission(Tile _t, bool _check, bool _changeBomb)
	{
		foreach(GameMissionChecker checker in missionCheckerList)
		{
			if(!checker.isTarget(_t))
			{
				continue;
			}
			if(_check && !checker.check())
			{
				continue;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds every checked count; listeners get missionCountChanged for each mission that moved.
	/// </summary>
	public void addAllCheckedMission()
	{
		foreach(GameMissionChecker checker in missionCheckerList)
		{
			if(checker.addCheckedCount() > 0)
			{
				missionCountChanged(checker);
			}
		}
	}

	/// <summary>
	/// Colour missions open one at a time: the next one opens when the one before is cleared.
	/// </summary>
	public void checkNextMissionEable()
	{
		List<GameMissionChecker> opened = enableMissions();
		foreach(GameMissionChecker checker in opened)
		{
			missionCountChanged(checker);
		}
	}

	/// <summary>
	/// All-collection missions follow the tiles of their type left on the board.
	/// </summary>
	public void refreshCollectionMissionCount(Dictionary<string, Tile> _tileTable)
	{
		foreach(GameMissionChecker checker in missionCheckerList)
		{
			if(!checker.allCollectionMission)
			{
				continue;
			}

			int remained = 0;
			foreach(Tile t in _tileTable.Values)
			{
				if(t != null && t.getTileType() == checker.checkTileType)
				{
					remained++;
				}
			}

			if(checker.setRemainedCount(remained))
			{
				missionCountChanged(checker);
			}
		}
	}

	// returns the missions opened now
	private List<GameMissionChecker> enableMissions()
	{
		List<GameMissionChecker> opened = new List<GameMissionChecker>();
		bool oneOpen = false;
		foreach(GameMissionChecker checker in missionCheckerList)
		{
			bool enable = true;
			if(checker.successType == EGameSuccessType.AchieveMission && !checker.missionCleared)
			{
				enable = !oneOpen;
				oneOpen = true;
			}

			if(enable && !checker.misssionEnable)
			{
				opened.Add(checker);
			}
			checker.misssionEnable = enable;
		}
		return opened;
	}

	private void missionCountChanged(GameMissionChecker _checker)
	{
		int current = currentTotalMissionCount;
		int max = maxTotalMissionCount;
		foreach(IGameManager listener in listeners)
		{
			listener.missionCountChanged(current, max, _checker);
		}
	}
	#endregion MISSION

	#region SHADOW
	public int getMaxAlienCount()
	{
		return mMaxAlienCount;
	}

	/// <summary>
	/// Shadow health left.
	/// </summary>
	public int getAlienCount()
	{
		return Mathf.Max(mMaxAlienCount - mRemovedAlienCount, 0);
	}

	public void setShadowRemoved(int _count)
	{
		mRemovedAlienCount += _count;
		int alienCount = getAlienCount();
		foreach(IGameManager listener in listeners)
		{
			listener.shadowCountChanged(_count, alienCount);
		}
	}
	#endregion SHADOW

	#region DWARF
	public void addDwarfRemovedCount(int _count)
	{
		dwarfCount += _count;
		foreach(IGameManager listener in listeners)
		{
			listener.dwarfCountChanged(_count, dwarfCount, reqDwarfCount);
		}
	}
	#endregion DWARF

	#region MIRROR
	public void storeMirrorCount(int _count)
	{
		mStoredMirrorCount += _count;
	}

	public void releaseStoredMirrorCount()
	{
		mMirrorCount += mStoredMirrorCount;
		mStoredMirrorCount = 0;
		foreach(IGameManager listener in listeners)
		{
			listener.mirrorCountChanged(mMirrorCount, maxMirrorCount);
		}
	}
	#endregion MIRROR

	#region MARBLE
	/// <summary>
	/// The stage's marble of this ID, or null. The stage lists marble rows by index.
	/// </summary>
	private MarbleData stageMarbleData(int _marbleID)
	{
		List<int> indexList = mapData.allMarbleIndex;
		if(indexList == null)
		{
			return null;
		}
		foreach(int index in indexList)
		{
			MarbleData m = GameDataManager.Instance.getMarbleData(index);
			if(m != null && m.marbleID == _marbleID)
			{
				return m;
			}
		}
		return null;
	}

	private int dicValue(Dictionary<int, int> _dic, int _key)
	{
		int value = 0;
		_dic.TryGetValue(_key, out value);
		return value;
	}

	/// <summary>
	/// True when the marble belongs to this stage.
	/// </summary>
	public bool isMarbleMustBeHere(int _marbleID)
	{
		return stageMarbleData(_marbleID) != null;
	}

	/// <summary>
	/// Counts marbles put on the board; returns how many of this ID were made.
	/// </summary>
	public int marbleMake(int _marbleID, int _count = 1)
	{
		int made = dicValue(marbleMadeDic, _marbleID) + _count;
		marbleMadeDic[_marbleID] = made;
		return made;
	}

	public int marbleCount(int _marbleID)
	{
		return dicValue(marbleMadeDic, _marbleID);
	}

	public int gatheredMarbleCount(int _marbleID)
	{
		return dicValue(marbleGatheredDic, _marbleID);
	}

	public bool isMarbleCleared(int _marbleID)
	{
		MarbleData m = stageMarbleData(_marbleID);
		if(m == null)
		{
			return true;
		}
		return gatheredMarbleCount(_marbleID) >= m.requireCount;
	}

	/// <summary>
	/// How many marbles of this ID are to be put on the board again: as many as keep its on-board
	/// count, but no more than are still needed.
	/// </summary>
	public int readyRemoveCount(int _marbleID)
	{
		MarbleData m = stageMarbleData(_marbleID);
		if(m == null)
		{
			return 0;
		}

		int gathered = gatheredMarbleCount(_marbleID);
		int onBoard = marbleCount(_marbleID) - gathered;
		int wanted = Mathf.Min(m.onMapCount, m.requireCount - gathered);
		return Mathf.Max(wanted - onBoard, 0);
	}

	/// <summary>
	/// Marbles reached a basket. An ID below zero (the goal panel does not know it) goes to the
	/// first marble of the stage still needed.
	/// </summary>
	public void addMarbleHaveCount(int _marbleID, int _count)
	{
		int marbleID = _marbleID;
		if(marbleID < 0 && mapData.allMarbleIndex != null)
		{
			foreach(int index in mapData.allMarbleIndex)
			{
				MarbleData m = GameDataManager.Instance.getMarbleData(index);
				if(m != null && !isMarbleCleared(m.marbleID))
				{
					marbleID = m.marbleID;
					break;
				}
			}
		}

		int gathered = dicValue(marbleGatheredDic, marbleID) + _count;
		marbleGatheredDic[marbleID] = gathered;
		foreach(IGameManager listener in listeners)
		{
			listener.marbleCountChanged(_count, gathered, marbleID);
		}
	}

	private bool allMarbleCleared()
	{
		List<int> indexList = mapData.allMarbleIndex;
		if(indexList == null || indexList.Count <= 0)
		{
			return false;
		}
		foreach(int index in indexList)
		{
			MarbleData m = GameDataManager.Instance.getMarbleData(index);
			if(m != null && !isMarbleCleared(m.marbleID))
			{
				return false;
			}
		}
		return true;
	}
	#endregion MARBLE

	#region PLAYING_EFFECT
	/// <summary>
	/// Goal flights on their way; the stage is decided only when all have landed. A decision that
	/// waited is taken on the next update, since a landing flight is counted after it is removed.
	/// </summary>
	public void addPlayingEffectCount(int _count)
	{
		mPlayingEffectCount += _count;
	}

	public void removePlayingEffectCount(int _count)
	{
		mPlayingEffectCount = Mathf.Max(mPlayingEffectCount - _count, 0);
	}
	#endregion PLAYING_EFFECT
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The referee of one stage. It lives across scenes: the map readies and starts a stage, the game
/// scene plays it. It keeps the stage's counts (moves, time, score, goals, items), tells every
/// registered IGameManager listener of each change, and decides when the stage is won or lost.
/// Its clock is driven by TileManager (update), not by the engine.
/// Split in parts: this file holds the stage flow, listeners, moves, time and the decision;
/// GameManager.Goals.cs the goals; GameManager.ItemsColorsScore.cs items, colours, combos, score and board geometry.
/// </summary>
public partial class GameManager
{
	#region SINGLETON
	private static GameManager __instance;

	/// <summary>
	/// Created on first access, like UserDataManager; not thread safe.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if(__instance == null)
			{
				__instance = new GameManager();
			}
			return __instance;
		}
	}

	public GameManager()
	{
		listenerList = new List<IGameManager>();
		movingTileList = new List<Tile>();
		missionCheckerList = new List<GameMissionChecker>();
		bannedColorList = new List<ETileColor>();
		itemDic = new Dictionary<EItemType, EItemStatus>();
		marbleMadeDic = new Dictionary<int, int>();
		marbleGatheredDic = new Dictionary<int, int>();
		clearedStatus = EGameClearedStatus.NotCleared;
		gameStatus = EGameStatus.Initiated;
		endingStatus = EGameEndingStatus.NotEnded;
	}
	#endregion SINGLETON

	// the stage being played
	public static MapData mapData;

	public EGameStatus gameStatus;
	public EGameEndingStatus endingStatus;
	public EGameClearedStatus clearedStatus;
	public bool isGamePlayed;
	public int gameOverCount;
	public int rewardMoney;
	// moves left when the success ending started (TileManager)
	public int mRestMoveCount;
	// the move item of the start popup was spent: TileManager shows its effect once
	public bool addMoveItemUsed;
	// marker of the amoeba appear/disappear data in use ('A'..'Z', then 'a'..)
	public char amoebaMapChangeIndex;

	private List<IGameManager> listenerList;
	private List<Tile> movingTileList;

	private EGameEntranceType mEntranceType;
	private bool mIsWickedStage;

	private int mMoveCountLimit;
	private int mMoveCount;
	private int mStockedMoveCount;

	private float mRemainTime;
	private int mLastTickedSecond;
	private bool mTimerStopped;
	private bool mTimeOver;

	private bool mGameEnded;
	private bool mIsSucceeded;
	private bool mJudgeWaiting;
	private EGameFailType mFailType;

	#region STAGE
	/// <summary>
	/// Picks the stage from GameDataManager and readies it; the start popup then stocks items, and
	/// startGame spends hearts and items.
	/// </summary>
	public void readyGame(int _chapter, int _level, EGameEntranceType _entranceType, bool _isWickedStage)
	{
		MapData m = null;
		if(_isWickedStage)
		{
			m = GameDataManager.Instance.getWickedStageMapData(_chapter, _level);
		}
		else
		{
			m = GameDataManager.Instance.getMapData(_chapter, _level);
			// While the event map is open its stage buttons hold the event stage's own copy of the row.
			EventStageManager eventStageManager = GameObject.FindObjectOfType(typeof(EventStageManager)) as EventStageManager;
			if(m != null && eventStageManager != null && eventStageManager.IS_EVENT_MODE)
			{
				m = GameDataManager.Instance.GetEventMapData(m.GetIndex());
			}
		}

		if(m == null)
		{
			CGLog.Error("CANNOT READY GAME " + _chapter + "-" + _level);
			return;
		}

		mapData = m;
		mEntranceType = _entranceType;
		mIsWickedStage = _isWickedStage;

		resetGameData();
	}

	/// <summary>
	/// Readies the current stage again (retry).
	/// </summary>
	public void readyGame(bool _isWickedStage)
	{
		mIsWickedStage = _isWickedStage;
		resetGameData();
	}

	public MapData getCurrentMapData()
	{
		return mapData;
	}

	/// <summary>
	/// Hearts the stage costs; nothing while unlimited life is on.
	/// </summary>
	public int getMapUseHeartCount()
	{
		if(UserDataManager.Instance.useUnlimitedLife)
		{
			return 0;
		}
		return mapData.getHeart();
	}

	/// <summary>
	/// Called when the stage is entered: hearts are spent here, and the items stocked in the start
	/// popup are taken from the player's items.
	/// </summary>
	public void startGame()
	{
		int useHeart = getMapUseHeartCount();
		if(useHeart > 0)
		{
			UserDataManager.Instance.useHeart(useHeart);
		}

		foreach(EItemType type in getItemsByStatus(EItemStatus.Stocked))
		{
			UserDataManager.Instance.useItem(type);

			// The move item is spent at once: it raises the limit before the board shows it.
			if(type == EItemType.BGame_AddMoveCount)
			{
				ItemMetaData itemData = GameDataManager.Instance.getItemData(type);
				if(itemData != null)
				{
					mMoveCountLimit += itemData.itemValue;
				}
				addMoveItemUsed = true;
				itemDic[type] = EItemStatus.Used;
			}
		}

		gameStatus = EGameStatus.Initiated;
		endingStatus = EGameEndingStatus.NotEnded;
		isGamePlayed = false;
	}

	/// <summary>
	/// Readies and starts the next stage (or the current one again); false when there is none or
	/// the hearts are short, so the caller goes back to the map.
	/// </summary>
	public bool gameStartNextOrCurrent(bool _isNext)
	{
		if(mapData == null)
		{
			return false;
		}

		MapData target = mapData;
		if(_isNext)
		{
			if(mIsWickedStage)
			{
				target = GameDataManager.Instance.getNextWickecStageMapData(mapData.GetIndex());
			}
			else
			{
				target = GameDataManager.Instance.getNextMapData(mapData.GetIndex());
			}
		}

		if(target == null)
		{
			return false;
		}

		if(!UserDataManager.Instance.useUnlimitedLife && UserDataManager.Instance.currentHeart < target.getHeart())
		{
			return false;
		}

		EGameEntranceType entranceType = EGameEntranceType.LatestStageOnMap;
		if(mIsWickedStage)
		{
			if(target.GetIndex() <= GameDataManager.Instance.MaxClearedWickedStageIndexKey)
			{
				entranceType = EGameEntranceType.RetryAlreadyCleared;
			}
		}
		else if(target.GetIndex() < GameDataManager.Instance.MaxReachedStageNumber)
		{
			entranceType = EGameEntranceType.AlreadyCleared;
		}

		clearGameManagerListenerList();
		readyGame(target.GetChapterNumber(), target.GetLevel(), entranceType, mIsWickedStage);
		if(!mIsWickedStage)
		{
			GameDataManager.Instance.SaveStageNumber(target.GetIndex() + 1, false);
		}
		startGame();
		return true;
	}

	/// <summary>
	/// The player leaves the stage: nothing more is counted or decided.
	/// </summary>
	public void exitGame()
	{
		mGameEnded = true;
		mJudgeWaiting = false;
		mTimerStopped = true;
		movingTileList.Clear();
	}

	/// <summary>
	/// Play goes on after a loss, once more moves, time or countdown were bought.
	/// </summary>
	public void continueGame()
	{
		mGameEnded = false;
		mIsSucceeded = false;
		mJudgeWaiting = false;
		mFailType = EGameFailType.None;
		rewardMoney = 0;

		if(mRemainTime > 0f)
		{
			mTimeOver = false;
			mTimerStopped = false;
		}
	}

	/// <summary>
	/// Every count of a play goes back to the stage's start. The stage row is parsed again, since
	/// a play changes it (the success ending raises its colour count); its stage type, which is
	/// set after loading for wicked and event stages, is kept.
	/// </summary>
	private void resetGameData()
	{
		EStageType stageType = mapData.getStageType();
		mapData.ReloadMapData();
		mapData.setStageType(stageType);

		gameStatus = EGameStatus.Initiated;
		endingStatus = EGameEndingStatus.NotEnded;
		clearedStatus = EGameClearedStatus.NotCleared;
		isGamePlayed = false;
		gameOverCount = 0;
		rewardMoney = 0;
		mRestMoveCount = 0;
		addMoveItemUsed = false;
		amoebaMapChangeIndex = 'A';

		movingTileList.Clear();

		mMoveCountLimit = mapData.getMoveCountLimit();
		mMoveCount = 0;
		mStockedMoveCount = 0;

		mRemainTime = mapData.getTimeLimit();
		mLastTickedSecond = -1;
		mTimerStopped = false;
		mTimeOver = false;

		mGameEnded = false;
		mIsSucceeded = false;
		mJudgeWaiting = false;
		mFailType = EGameFailType.None;

		resetPhase();
		resetScore();
		resetColors();
		clearItemDic();
		resetGoals();
	}
	#endregion STAGE

	#region LISTENER
	public void addGameManagerListener(IGameManager _listener)
	{
		if(listenerList.Contains(_listener))
		{
			CGLog.Normal(_listener.ToString() + " already contained / " + listenerList.Count);
			return;
		}
		listenerList.Add(_listener);
	}

	public void removeGameManagerListener(IGameManager _listener)
	{
		listenerList.Remove(_listener);
	}

	public void clearGameManagerListenerList()
	{
		listenerList.Clear();
	}

	// Listeners may come and go while they are told, so each broadcast walks a copy.
	private IGameManager[] listeners
	{
		get{	return listenerList.ToArray();	}
	}
	#endregion LISTENER

	#region MOVING_TILE
	public void addMovingTileCount(Tile _t)
	{
		if(!movingTileList.Contains(_t))
		{
			movingTileList.Add(_t);
		}
	}

	/// <summary>
	/// When the last moving tile stops, the listeners get eachTileMoveEnded, then tileMoveEnded:
	/// this is what makes a swap or a fall resolve.
	/// </summary>
	public void endTileMoving(Tile _t)
	{
		if(!movingTileList.Remove(_t) || movingTileList.Count > 0)
		{
			return;
		}

		bool isSwitch = _t.isSwitch;
		foreach(IGameManager listener in listeners)
		{
			listener.eachTileMoveEnded(isSwitch);
		}
		foreach(IGameManager listener in listeners)
		{
			listener.tileMoveEnded();
		}
	}
	#endregion MOVING_TILE

	#region MOVE_COUNT
	public int getMoveCountLimit()
	{
		return mMoveCountLimit;
	}

	public int getMoveCount()
	{
		return mMoveCount;
	}

	public void addMoveCount(int _count)
	{
		mMoveCount += _count;
		foreach(IGameManager listener in listeners)
		{
			listener.addCount(_count, mMoveCount);
		}
	}

	/// <summary>
	/// A move is stocked when it is made and released when the board has settled.
	/// </summary>
	public void stockMoveCount(int _count)
	{
		mStockedMoveCount += _count;
	}

	/// <summary>
	/// Spends the stocked moves (listeners get addCount); returns how many were spent.
	/// </summary>
	public int releaseStockedMoveCount()
	{
		int released = mStockedMoveCount;
		mStockedMoveCount = 0;
		if(released > 0)
		{
			isGamePlayed = true;
			addMoveCount(released);
		}
		return released;
	}

	/// <summary>
	/// More moves after a loss; listeners get addCount with nothing added so the moves left show.
	/// </summary>
	public void addMoveCountLimit(int _count)
	{
		mMoveCountLimit += _count;
		foreach(IGameManager listener in listeners)
		{
			listener.addCount(0, mMoveCount);
		}
	}
	#endregion MOVE_COUNT

	#region TIME
	/// <summary>
	/// Seconds left on a timed stage.
	/// </summary>
	public float getTimer()
	{
		return mRemainTime;
	}

	/// <summary>
	/// Runs the clock of a timed stage; listeners get timeTicked with the whole seconds left each
	/// time that number changes. When time is up the stage is decided as soon as the board stands;
	/// a decision that waited for goal flights is taken once they have all landed.
	/// </summary>
	public void update(float _deltaTime)
	{
		if(mapData == null || mGameEnded)
		{
			return;
		}

		if(mapData.getTimeLimit() > 0f && !mTimerStopped && !mTimeOver && gameStatus != EGameStatus.Initiated)
		{
			mRemainTime -= _deltaTime;
			isGamePlayed = true;
			if(mRemainTime <= 0f)
			{
				mRemainTime = 0f;
				mTimeOver = true;
			}
			tickTimer();
		}

		if((mJudgeWaiting && mPlayingEffectCount <= 0) || (mTimeOver && gameStatus == EGameStatus.Stopped))
		{
			judgeGame();
		}
	}

	/// <summary>
	/// Seconds added (a bought chance) or taken (the success ending turns time into explosives).
	/// </summary>
	public void addTime(int _second)
	{
		mRemainTime += _second;
		if(mRemainTime <= 0f)
		{
			mRemainTime = 0f;
		}
		else if(_second > 0 && !mGameEnded)
		{
			mTimeOver = false;
		}
		tickTimer();
	}

	/// <summary>
	/// Stops the clock (the stage is being ended).
	/// </summary>
	public void endTime()
	{
		mTimerStopped = true;
	}

	/// <summary>
	/// The clock starts again from the stage's time limit.
	/// </summary>
	public void resetTimer()
	{
		mRemainTime = (mapData != null) ? mapData.getTimeLimit() : 0f;
		mLastTickedSecond = -1;
		mTimerStopped = false;
		mTimeOver = false;
	}

	private void tickTimer()
	{
		int second = (int)mRemainTime;
		if(second == mLastTickedSecond)
		{
			return;
		}
		mLastTickedSecond = second;
		foreach(IGameManager listener in listeners)
		{
			listener.timeTicked(second);
		}
	}
	#endregion TIME

	#region TIME_BOMB
	/// <summary>
	/// More countdown for the time bombs after a loss to one of them (TimeBombManager raises them).
	/// </summary>
	public void addTimebombCountdown(int _count)
	{
		foreach(IGameManager listener in listeners)
		{
			listener.addTimbombCountdown(_count);
		}
	}
	#endregion TIME_BOMB

	#region DECISION
	/// <summary>
	/// The board settled after a move: listeners first (time bombs count down there), then the
	/// stage is decided.
	/// </summary>
	public void endMoveAction()
	{
		foreach(IGameManager listener in listeners)
		{
			listener.endMoveAction();
		}
		judgeGame();
	}

	/// <summary>
	/// The stage is lost at once (time bomb, too many shuffles, boss).
	/// </summary>
	public void forceGameOver(EGameFailType _failType)
	{
		if(mGameEnded)
		{
			return;
		}
		gameFailed(_failType);
	}

	public EGameFailType getGameFailType()
	{
		return mFailType;
	}

	/// <summary>
	/// Won when the goal is met and the score reached the first star; lost when the moves or the
	/// time ran out first. Goal flights still on their way are waited for.
	/// </summary>
	private void judgeGame()
	{
		if(mGameEnded || mapData == null)
		{
			return;
		}

		if(mPlayingEffectCount > 0)
		{
			mJudgeWaiting = true;
			return;
		}
		mJudgeWaiting = false;

		if(getIsSucceeded(mapData.firstSuccessType) && mScore >= mapData.getScoreLimit(1))
		{
			gameSucceeded();
		}
		else if((mMoveCountLimit > 0 && mMoveCount >= mMoveCountLimit) ||
				(mapData.getTimeLimit() > 0f && mTimeOver))
		{
			gameFailed(EGameFailType.None);
		}
	}

	/// <summary>
	/// The stage is recorded as cleared with its score before the listeners hear of it: the map and
	/// the result popup read these back.
	/// </summary>
	private void gameSucceeded()
	{
		mGameEnded = true;
		mIsSucceeded = true;
		mFailType = EGameFailType.None;

		clearedStatus = (mapData.bossID >= 0) ? EGameClearedStatus.ClearedBoss : EGameClearedStatus.ClearedNormal;
		rewardMoney = (mEntranceType == EGameEntranceType.AlreadyCleared) ? mapData.rewardMoneySuccessAgain : mapData.rewardMoney;

		if(mapData.getStageType() == EStageType.WickedStage)
		{
			GameDataManager.Instance.SaveWickedStageIndexKey(mapData.GetIndex(), true);
		}
		else if(mapData.getStageType() != EStageType.EventStage)
		{
			GameDataManager.Instance.SaveStageNumber(mapData.GetIndex() + 1, true);
			UserDataManager.Instance.saveScore(mapData.GetIndex(), mScore);
		}
		else if(mapData.EVENT_STAGE_NUM == Singleton<EventStageManager>.Instance.CUR_STAGE)
		{
			// Clearing the event stage the player is on moves the event map on.
			Singleton<EventStageManager>.Instance.StageClear();
		}

		CGLog.Normal("GAME SUCCEEDED " + mapData.GetIndex() + " / " + mScore);

		EGameSuccessType successType = mapData.firstSuccessType;
		foreach(IGameManager listener in listeners)
		{
			listener.goalSucceeded(successType);
		}
		foreach(IGameManager listener in listeners)
		{
			listener.endGame(mScore, mMoveCount, true);
		}
	}

	private void gameFailed(EGameFailType _failType)
	{
		mGameEnded = true;
		mIsSucceeded = false;
		mFailType = _failType;
		rewardMoney = 0;

		CGLog.Normal("GAME FAILED " + mapData.GetIndex() + " / " + _failType);

		foreach(IGameManager listener in listeners)
		{
			listener.endGame(mScore, mMoveCount, false);
		}
	}
	#endregion DECISION
}

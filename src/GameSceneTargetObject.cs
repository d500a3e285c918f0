/*
 * Shows the level's goal progress for the success type set on this component. Simple goal types
 * show one number or a score line in targetLabel. Mission, collection and bomb goals instead clone
 * a sample widget for each distinct tile color or tile type found in GameManager's mission
 * checkers, and lay the clones out as children of this object. Each listener callback checks
 * successTargetType first and returns early for other goals, so one class can serve every mode.
 * targetEnabled subscribes or unsubscribes the listener and slides the panel in or out. It relies
 * on the positions that Awake recorded.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSceneTargetObject : MonoBehaviour, IGameManager
{
	public EGameSuccessType successTargetType;
	public UILabel targetLabel;
	public MakeBombTargetObject makebombTargetSample;
	public MissionTargetObject missionTargetSample;
	
	/// <summary>
	/// Keyed by tile color so that checkers sharing a color share one widget. The two type-keyed
	/// dictionaries below work the same way. Each is created in Start only for its own goal type
	/// and stays null otherwise, which the reset methods and GetCurrentMissionTargetPosition test
	/// for.
	/// </summary>
	Dictionary<ETileColor, MissionTargetObject> missionTargetDic;
	Dictionary<ETileType, MissionTargetObject> collectionTargetDic;
	Dictionary<ETileType, MakeBombTargetObject> makeBombTargetDic;
	
	Vector3 disappearPosition;
	Vector3 appearPosition;
	
	bool mTargetEnabled;
	/// <summary>
	/// Enabling subscribes to GameManager and moves the panel to its resting position. Disabling
	/// unsubscribes and moves it up out of view. OverScore is excluded here because Start
	/// subscribes it for the whole lifetime. Toggling that subscription would stop the score text
	/// from updating.
	/// </summary>
	public bool targetEnabled
	{
		get { return mTargetEnabled; }
		set
		{
			mTargetEnabled = value;
			if (mTargetEnabled)
			{
				if (successTargetType != EGameSuccessType.OverScore)
				{
					GameManager.Instance.addGameManagerListener(this);
				}
				gameObject.transform.localPosition = appearPosition;
			}
			else
			{
				if (successTargetType != EGameSuccessType.OverScore)
				{
					GameManager.Instance.removeGameManagerListener(this);
				}
				gameObject.transform.localPosition = disappearPosition;
			}
		}
	}
	
	void Awake()
	{
		// The scene-placed position becomes the "shown" spot, and the hidden spot is the same
		// point 600 units higher in local y.
		appearPosition = gameObject.transform.localPosition;
		disappearPosition = appearPosition;
		disappearPosition.y += 600f;
		
	}
	
	// Use this for initialization
	void Start ()
	{
		// Each goal type gets its starting display here. OverScore subscribes immediately and
		// calls addScore(0, 0) so the label reads "0 / max" before any points arrive. The widget
		// modes create their dictionary and then build it, which is what makes the later null
		// checks pass.
		if (successTargetType == EGameSuccessType.OverScore)
		{
			GameManager.Instance.addGameManagerListener(this);
			addScore(0, 0);
		}
		else if (successTargetType == EGameSuccessType.RemoveShadow)
		{
			targetLabel.text = GameManager.Instance.getMaxAlienCount().ToString();
		}
		else if (successTargetType == EGameSuccessType.ShootDwarf)
		{
			targetLabel.text = GameManager.Instance.reqDwarfCount.ToString();
		}
		else if (successTargetType == EGameSuccessType.AchieveMission)
		{
			missionTargetDic = new Dictionary<ETileColor, MissionTargetObject>();
			resetMissionTarget();
		}
		else if (successTargetType == EGameSuccessType.BreakMirror)
		{
			targetLabel.text = GameManager.Instance.maxMirrorCount.ToString();
		}
		else if (successTargetType == EGameSuccessType.CollectSomething)
		{
			collectionTargetDic = new Dictionary<ETileType, MissionTargetObject>();
			resetCollectionTarget();
		}else if(successTargetType == EGameSuccessType.MakeExplosiveBomb)
		{ 
			makeBombTargetDic = new Dictionary<ETileType, MakeBombTargetObject>();
			resetMakeBombTarget();
		}
	}
	
	/// <summary>
	/// Rebuilds the mission widgets from the current checker state. It is called from Start and
	/// again after every missionCountChanged. Existing widgets are reused because the first pass
	/// only adds colors not yet in the dictionary.
	/// </summary>
	void resetMissionTarget()
	{
		if (missionTargetDic == null)
		{
			return;
		}
		
		List<GameMissionChecker> allMissionChecker = GameManager.Instance.allMissionCheckers;
		
		// the list Should be initialized first
		foreach (GameMissionChecker checker in allMissionChecker)
		{
			ETileColor checkColor = checker.checkTileColor;
			MissionTargetObject targetObject = null;
			if (!missionTargetDic.ContainsKey(checkColor))
			{
				GameObject newObj = NGUITools.AddChild(this.gameObject, missionTargetSample.gameObject);
				targetObject = newObj.GetComponent<MissionTargetObject>();
				if(targetObject == null)
				{
					continue;
				}
				targetObject.targetColor = checkColor;
				targetObject.count = checker.maxCount;
				targetObject.hiddenMission = checker.misssionHidden;
				missionTargetDic.Add(checkColor, targetObject);
			}
		}
		
		// the displayed number Should be initialized next
		bool isMissionVisible = false;
		// Every cleared mission stays visible, plus only the first uncleared one in checker order.
		// Later uncleared missions are hidden until the earlier ones clear. For example, with
		// states cleared, open, open, the flags come out true, true, false. Only visible widgets
		// get their remaining count refreshed.
		foreach (GameMissionChecker checker in allMissionChecker)
		{
			ETileColor checkColor = checker.checkTileColor;
			MissionTargetObject target = missionTargetDic[checkColor];
			if(checker.missionCleared)
			{
				target.enableMisssion = true;
			}
			else if(isMissionVisible == false)
			{
				target.enableMisssion = true;
				isMissionVisible = true;
			}
			else
			{
				target.enableMisssion = false;
			}
			
			if(target.enableMisssion)
				target.count = checker.maxCount - checker.currentCount;
		}
		
		int missionCount = missionTargetDic.Values.Count;
		float targetDistance = 40f;
		Vector3 localPosition = new Vector3(0f, 0f, 0f);
		// Centers the row on this object with 40 units between widgets. With 3 widgets the start
		// is -(3-1)*40*0.5 = -40, giving x = -40, 0 and 40. With one widget it sits at 0.
		localPosition.x -= (missionCount -1) * targetDistance * 0.5f;
		
		int n = 0;
		foreach (MissionTargetObject target in missionTargetDic.Values)
		{
			float gap = (n++) * targetDistance;
			Vector3 pos = localPosition;
			pos.x += gap;
			target.gameObject.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Returns the local position, relative to this panel, of the widget a tile should head for. It
	/// returns the zero vector when the relevant dictionary has not been built yet or when nothing
	/// matches. In mission mode the tile is ignored, and the result is the first checker that is
	/// uncleared and enabled. In collection and bomb modes the checker whose tile type equals the
	/// tile's type picks the widget.
	/// </summary>
	public Vector3 GetCurrentMissionTargetPosition(Tile _target)
	{
		if (missionTargetDic == null && successTargetType == EGameSuccessType.AchieveMission)
		{
			return new Vector3(0,0,0);
		}
		if (collectionTargetDic == null && successTargetType == EGameSuccessType.CollectSomething)
		{
			return new Vector3(0,0,0);
		}
		if (makeBombTargetDic == null && successTargetType == EGameSuccessType.MakeExplosiveBomb)
		{
			return new Vector3(0,0,0);
		}
		
		List<GameMissionChecker> allMissionChecker = GameManager.Instance.allMissionCheckers;
		bool isMissionVisible = false;
		foreach (GameMissionChecker checker in allMissionChecker)
		{   
			if (successTargetType == EGameSuccessType.AchieveMission)
			{
				ETileColor checkColor = checker.checkTileColor;
				MissionTargetObject target = missionTargetDic[checkColor];
				if(!checker.missionCleared && checker.misssionEnable) 
				{
					return target.gameObject.transform.localPosition;
				}
			}
			else if(successTargetType == EGameSuccessType.CollectSomething && _target != null)
			{
				ETileType checkType = checker.checkTileType;
				if(checkType == _target.getTileType())
				{
					MissionTargetObject target = collectionTargetDic[checkType];
					if(target != null)
					{
						return target.gameObject.transform.localPosition;
					}
				}
			}
			else if(successTargetType == EGameSuccessType.MakeExplosiveBomb && _target != null)
			{
				ETileType checkType = checker.checkTileType;
				if(checkType == _target.getTileType())
				{
					MakeBombTargetObject target = makeBombTargetDic[checkType];
					if(target != null)
					{
						return target.gameObject.transform.localPosition;
					}
				}
			}
		}
		return new Vector3(0,0,0);
	}
	
	/// <summary>
	/// Works like resetMissionTarget but keys by tile type and marks the widget color as Invalid.
	/// Every widget is kept visible, so all collection counts show at once.
	/// </summary>
	void resetCollectionTarget()
	{
		if (collectionTargetDic == null)
		{
			return;
		}
		
		List<GameMissionChecker> allMissionChecker = GameManager.Instance.allMissionCheckers;
		
		// the list Should be initialized first
		foreach (GameMissionChecker checker in allMissionChecker)
		{
			ETileType checkType = checker.checkTileType;
			MissionTargetObject targetObject = null;
			if (!collectionTargetDic.ContainsKey(checkType))
			{
				GameObject newObj = NGUITools.AddChild(this.gameObject, missionTargetSample.gameObject);
				targetObject = newObj.GetComponent<MissionTargetObject>();
				if(targetObject == null)
				{
					continue;
				}
				targetObject.targetColor = ETileColor.Invalid;
				targetObject.targetType = checkType;
				targetObject.count = checker.maxCount;
				targetObject.hiddenMission = checker.misssionHidden;
				collectionTargetDic.Add(checkType, targetObject);
			}
		}
		
		// the displayed number Should be initialized next
		foreach (GameMissionChecker checker in allMissionChecker)
		{
			ETileType checkType = checker.checkTileType;
			MissionTargetObject target = collectionTargetDic[checkType];
			// Always true here, so every collection count is refreshed to max minus current.
			target.enableMisssion = true;
			
			if(target.enableMisssion)
				target.count = checker.maxCount - checker.currentCount;
		}
		
		int missionCount = collectionTargetDic.Values.Count;
		float targetDistance = 40f;
		Vector3 localPosition = new Vector3(0f, 0f, 0f);
		localPosition.x -= (missionCount -1) * targetDistance * 0.5f;
		
		int n = 0;
		foreach (MissionTargetObject target in collectionTargetDic.Values)
		{
			float gap = (n++) * targetDistance;
			Vector3 pos = localPosition;
			pos.x += gap;
			target.gameObject.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Builds one bomb widget per tile type from the bomb sample, with no hidden or visibility
	/// state. Each widget's count is refreshed to max minus current.
	/// </summary>
	void resetMakeBombTarget()
	{
		if(makeBombTargetDic == null)
		{
			return;
		}
		
		List<GameMissionChecker> allMissionChecker = GameManager.Instance.allMissionCheckers;
		
		// the list Should be initialized first
		foreach (GameMissionChecker checker in allMissionChecker)
		{
			ETileType checkType = checker.checkTileType;
			MakeBombTargetObject targetObject = null;
			if (!makeBombTargetDic.ContainsKey(checkType))
			{
				GameObject newObj = NGUITools.AddChild(this.gameObject, makebombTargetSample.gameObject);
				targetObject = newObj.GetComponent<MakeBombTargetObject>();
				if(targetObject == null)
				{
					continue;
				}
				targetObject.targetType = checkType;
				targetObject.count = checker.maxCount;
				makeBombTargetDic.Add(checkType, targetObject);
			}
		}
		
		// the displayed number Should be initialized next
		foreach (GameMissionChecker checker in allMissionChecker)
		{
			ETileType checkType = checker.checkTileType;
			MakeBombTargetObject target = makeBombTargetDic[checkType];
				target.count = checker.maxCount - checker.currentCount;
		}
		
		int missionCount = makeBombTargetDic.Values.Count;
		float targetDistance = 35f;
		Vector3 localPosition = new Vector3(0f, 0f, 0f);
		// The bomb widgets stack vertically with 35 units between them, centered on y = 0. Two
		// widgets land at -17.5 and 17.5.
		localPosition.y -= (missionCount -1) * targetDistance * 0.5f;
		
		int n = 0;
		foreach (MakeBombTargetObject target in makeBombTargetDic.Values)
		{
			float gap = (n++) * targetDistance;
			Vector3 pos = localPosition;
			pos.y += gap;
			target.gameObject.transform.localPosition = pos;
		}
	}
	
	#region IGameManager implementation
	
	public void timeTicked (int _second)
	{
		
	}
	
	/// <summary>
	/// Only OverScore uses this. It shows the localized "score" text, then current / limit, where
	/// the limit is the first score threshold from the map data. The label turns green only when
	/// the score is strictly above that limit, so an exactly equal score stays white.
	/// </summary>
	public void addScore (int _addedScore, int _currentScore)
	{
		
		if (successTargetType != EGameSuccessType.OverScore)
		{
			return;
		}
		
		int currentStarCount = GameManager.mapData.starCount(_currentScore);
		int maxScore = GameManager.mapData.getScoreLimit(1);
		if (targetLabel != null)
		{
			targetLabel.text = Localization.Get("score") + "\n" + _currentScore.ToString() + " / " + maxScore.ToString();
			if(_currentScore > maxScore)
			{
				targetLabel.color = Color.green;
			}else
			{
				targetLabel.color = Color.white;
			}
		}
	}
	
	public void addCount (int _addedCount, int _currentCount)
	{
		
	}
	
	public void phaseCountAdded (int _addedPhaseCount, int _currentPhaseCount, ETileType _explosiveType)
	{
		
	}
	
	public void treasureCountChanged (int _treasureCount)
	{
		
	}
	
	public void bombShootCountChanged (int _delta, int _bombCount)
	{
		
	}
	
	public void marbleCountChanged (int _delta, int _marbleCount, int _marbleID)
	{
		if (successTargetType != EGameSuccessType.GatherMarble)
		{
			return;
		}
	}
	
	/// <summary>
	/// The argument is taken as the number still remaining. The label is blanked at zero rather
	/// than showing "0".
	/// </summary>
	public void shadowCountChanged (int _delta, int _alienCount)
	{
		if (successTargetType != EGameSuccessType.RemoveShadow)
		{
			return;
		}
		int leftAlienCount = _alienCount;
		
		if (leftAlienCount == 0)
		{
			targetLabel.text = string.Empty;
		}
		else
		{
			targetLabel.text = leftAlienCount.ToString();
		}
	}
	
	public void blockCountChanged (int _delta, int _blockCount)
	{
		
	}
	
	public void dwarfCountChanged (int _delta, int _dwarfCount, int _reqDwarfCount)
	{
		if (successTargetType != EGameSuccessType.ShootDwarf)
		{
			return;
		}
		// Remaining equals required minus shot. For example, 10 required and 7 shot shows "3". The
		// label is blanked once the count reaches zero.
		int leftDwarfCount = _reqDwarfCount - _dwarfCount;
		if (leftDwarfCount == 0)
		{
			targetLabel.text = string.Empty;
		}
		else
		{
			targetLabel.text = leftDwarfCount.ToString();
		}
	}
	
	public void blockThrown(int _delta, int _thrownBlockCount)
	{
		
	}
	#endregion

	public void stockMoneyChanged (int _delta, int _stockMoney)
	{
		
	}

	public void endGame (int _finalScore, int _finalMoveCount, bool _isSuccess)
	{
		
	}
	
	#region IGameManager implementation
	public void goalSucceeded (EGameSuccessType _successType)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void tileMoveEnded ()
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void itemAction (EItemType _type, EItemStatus _status)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void endMoveAction ()
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void addTimbombCountdown (int _addedCount)
	{
		
	}
	#endregion

	#region IGameManager implementation
	/// <summary>
	/// Any change in mission progress rebuilds the widget set for the active widget mode, which
	/// updates counts and visibility.
	/// </summary>
	public void missionCountChanged (int _curTotalMissionCount, int _maxTotalMissionCount, GameMissionChecker _checker)
	{
		if (successTargetType == EGameSuccessType.AchieveMission)
		{
			resetMissionTarget();
		}
		else if(successTargetType == EGameSuccessType.CollectSomething)
		{
			resetCollectionTarget();
		}
		else if(successTargetType == EGameSuccessType.MakeExplosiveBomb)
		{
			resetMakeBombTarget();
		}
		else
		{return;}
	}
	#endregion
	#region IGameManager implementation
	public void mirrorCountChanged (int _currentMirrorCount,int _maxMirrorCount)
	{
		if (successTargetType != EGameSuccessType.BreakMirror)
		{
			return;
		}
		// Unlike the shadow and dwarf labels, this one shows "0" rather than clearing when no
		// mirrors remain.
		int leftMirrorCount = _maxMirrorCount - _currentMirrorCount;
		targetLabel.text = leftMirrorCount.ToString();
	}
	#endregion
	
	void OnDestroy()
	{
		// Unsubscribes whatever the goal type or the targetEnabled state, so GameManager holds no
		// reference to a destroyed component.
		GameManager.Instance.removeGameManagerListener(this);
	}
	#region IGameManager implementation
	public void eachTileMoveEnded (bool isSwitch)
	{
		
	}
	#endregion
}

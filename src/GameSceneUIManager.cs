/*
 * Drives the in-game HUD: stage number, combo text, and the remaining move count or time limit.
 * Start picks moves when a move limit is set, otherwise time. It records that choice in
 * limitsMoveCount, sets the icon and labels, and subscribes to GameManager. addCount and
 * timeTicked then refresh the remaining value. They also start a scale pulse on limitObject that
 * grows stronger as the value nears zero. The pulse runs as NGUI tweens whose finish callbacks
 * call back into this component by method name.
 */
using UnityEngine;

public class GameSceneUIManager : MonoBehaviour, IGameManager
{
	public GameObject limitObject;
	public UILabel limitLabel;
	public UILabel limitDescLabel;
	public UISprite limitSprite;
	public UILabel comboLabel;
	public UILabel stageLabel;
	          
	int animationValue;
	bool limitsMoveCount;
	
	/// <summary>
	/// Formats seconds as minutes:seconds with a two-digit seconds part. For example, 125 becomes
	/// "2:05" and 59 becomes "0:59".
	/// </summary>
	string timeString(int _second)
	{
		int sec = _second;
		int min = _second / 60;
		if (min > 0)
		{
			sec -= min * 60;
		}
		
		string ret = min.ToString() + ":";
		if (sec < 10)
		{
			ret += "0";
		}
		ret += sec.ToString();
		return ret;
	}
	
	#region IGameManager implementation
	Vector3 originScale;
	float scaleValue;
	
	float scaleTime;
	// Use this for initialization
	void Start ()
	{
		MapData mData = GameManager.mapData;
		int limitMoveCount = GameManager.Instance.getMoveCountLimit();
		float limitTime = mData.getTimeLimit();
		
		// The scale is captured before any tween runs, so every pulse grows from and returns to
		// the authored size.
		originScale = limitObject.transform.localScale;
		scaleValue = 1.0f;
		
		if (stageLabel != null)
		{
			stageLabel.text = "Stage " + (mData.GetIndex() + 1).ToString();
		}
		
		string value = string.Empty;
		string suffix = string.Empty;
		
		limitsMoveCount = true;
		// A move limit wins over a time limit when both are set. If neither is positive, the
		// labels stay empty and move mode stays selected. The two modes also use different pulse
		// half-durations.
		if (limitMoveCount > 0)
		{
			value = limitMoveCount.ToString();
			suffix = Localization.Get("moves_2");
			scaleTime = 0.25f;
			if (limitSprite != null)
			{
				limitSprite.spriteName = "icon_move_limit";
			}
		}
		else if (limitTime > 0)
		{
			value = timeString((int)limitTime);
			suffix = Localization.Get("times");
			limitsMoveCount = false;
			scaleTime = 0.34f;
			if (limitSprite != null)
			{
				limitSprite.spriteName = "icon_time_limit";
			}
		}
		
		resetScaleAnimation(limitMoveCount, (int)limitTime);
		limitLabel.text = value;
		limitDescLabel.text = suffix;
		
		GameManager.Instance.addGameManagerListener(this);
	}
	
	/// <summary>
	/// The label shows one second more than the tick value, while the pulse is computed from the
	/// tick value itself.
	/// </summary>
	public void timeTicked (int _second)
	{
		limitLabel.text = timeString(_second + 1);
		resetScaleAnimation(0, _second);
	}
	
	public void addScore(int _addedScore, int _currentScore)
	{
		
	}
	
	/// <summary>
	/// Does nothing in time mode. Otherwise it shows the moves left as limit minus moves used, and
	/// re-evaluates the pulse from that value.
	/// </summary>
	public void addCount(int _addedCount, int _currentCount)
	{
		int limitMoveCount = GameManager.Instance.getMoveCountLimit();
		if (limitMoveCount <= 0)
		{
			return;
		}
		limitLabel.text = (limitMoveCount - _currentCount).ToString();
		resetScaleAnimation(limitMoveCount - _currentCount, 0);
	}
	
	/// <summary>
	/// Only the argument for the active mode matters, and callers pass 0 for the other. The pulse
	/// runs only while 1 to 4 units remain, giving a gap of 1 to 4. The scale is 1 + sqrt(gap) *
	/// 0.21, so 1 left gives a gap of 4 and a scale of 1.42. Anything else, including 0 or 5 and
	/// up, resets the scale.
	/// </summary>
	void resetScaleAnimation(int _moveCount, int _time)
	{
		int maxCount = 5;
		int moveGap = maxCount - _moveCount; 
		int timeGap = maxCount - _time; 
		
		int gap = (limitsMoveCount)?moveGap:timeGap;
		
		if (gap > 0 && gap < maxCount)
		{
			
			scaleValue = 1.0f + Mathf.Sqrt(gap) * 0.21f;
			biggerAnimation();
		}
		else
		{
			stopAllAnimation();
		}
	}
	
	void biggerAnimation()
	{
		TweenScale tween = TweenScale.Begin(limitObject, scaleTime, originScale * scaleValue);
		tween.steeperCurves = true;
		tween.method = UITweener.Method.EaseIn;
		tween.callWhenFinished = "biggerAnimationEnded";
		tween.eventReceiver = this.gameObject;
	}
	
	/// <summary>
	/// Shrinks back to the original scale. In move mode it chains straight into another grow, so
	/// the pulse loops until stopAllAnimation or a new reset changes it. In time mode each tick
	/// produces a single pulse.
	/// </summary>
	void biggerAnimationEnded()
	{
		TweenScale tween = TweenScale.Begin(limitObject, scaleTime, originScale);
		tween.steeperCurves = true;
		tween.method = UITweener.Method.EaseOut;
		if (limitsMoveCount)
		{
			tween.callWhenFinished = "biggerAnimation";
			tween.eventReceiver = this.gameObject;
		}
	}
	
	void stopAllAnimation()
	{
		scaleValue = 1f;
		TweenScale tween = TweenScale.Begin(limitObject, 0.1f, originScale);
		tween.method = UITweener.Method.EaseOut;
		tween.steeperCurves = true;
	}
	#endregion
	
	#region IGameManager implementation
	public void phaseCountAdded (int _addedPhaseCount, int _currentPhaseCount, ETileType _explosiveType)
	{
		// Phase 2 is the first combo, so the label is made visible then. The number shown is the
		// phase minus one, so phase 3 reads "2 Combo!".
		if (_currentPhaseCount == 2)
		{
			comboLabel.alpha = 1f;
		}
		comboLabel.text = (_currentPhaseCount - 1).ToString() + " Combo!";
	}
	#endregion
	
	#region IGameManager implementation
	public void endGame (int _finalScore, int _finalMoveCount, bool _isSuccess)
	{
		stopAllAnimation();
	}
	#endregion
	
	#region IGameManager implementation
	public void goalSucceeded (EGameSuccessType _successType)
	{
		
	}
	#endregion
	
	#region IGameManager implementation
	void OnDestroy()
	{
		GameManager.Instance.removeGameManagerListener(this);
	}
	#endregion

	#region IGameManager implementation
	public void treasureCountChanged (int _treasureCount)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void bombShootCountChanged (int _delta, int _bombCount)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void shadowCountChanged (int _delta, int _alienCount)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void blockThrown (int _delta, int _thrownBlockCount)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void blockCountChanged (int _delta, int _blockCount)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void dwarfCountChanged (int _delta, int _dwarfCount, int _reqDwarfCount)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void marbleCountChanged (int _delta, int _marbleCount, int _marbleID)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void stockMoneyChanged (int _delta, int _stockMoney)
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
	public void missionCountChanged (int _curTotalMissionCount, int _maxTotalMissionCount, GameMissionChecker _checker)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void mirrorCountChanged (int _currentMirrorCount,int _maxMirrorCount)
	{
		
	}
	#endregion

	#region IGameManager implementation
	public void eachTileMoveEnded (bool isSwitch)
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
}

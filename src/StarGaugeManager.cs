/*
 * Drives the in-game score gauge and its three star markers. The component registers as a
 * GameManager listener, and it only reacts to addScore; the other interface callbacks are empty.
 * The stars are placed along the gauge according to the map's three score limits. Each score
 * update fills the gauge toward the three-star limit and lights the stars that starCount grants. A
 * star plays an effect and a sound only on the update that first changes it from its background
 * sprite.
 */
using UnityEngine;
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////
//
//	class														StarGaugeManager
//
/////////////////////////////////////////////////////////////////////
public class StarGaugeManager : MonoBehaviour, IGameManager
{
	// binded object
	public UILabel scoreLabel;
	
	public List<UISprite> starSprites;
	public GameObject starObject;
	public UISprite gaugeSprite;
	public UISprite gaugeUnderSprite;
	public GaugeSpriteFilled gaugeSpriteFilled;				// 실제 계량기
	public GaugeSpriteFilled secondGaugeSprite;
	private int currentValue;
	/// <summary>
	/// Set to the map's three-star score limit, so the gauge is full exactly when that score is
	/// reached.
	/// </summary>
	private int maxValue;
	
	private bool gameCompleted;							// 게임이 완료됐는가?

	////////////////////////////////////////////////////////////////////////
	//												Property Methord
	////////////////////////////////////////////////////////////////////////
	private float percent
	{
		get
		{
			// A zero limit gives an empty gauge, which avoids dividing by zero. Scores above the
			// limit are clamped, for example 900 / 1200 = 0.75, while 1500 / 1200 is clamped to 1.
			if (maxValue == 0)
			{
				return 0;
			}
			
			float tempPercent = (float)currentValue / (float)maxValue;

			if (tempPercent > 1.0f)
			{
				tempPercent = 1.0f;
			}

			return tempPercent;
		}
	}
	
	//////////////////////////////////////////////////////
	//	Binder
	//////////////////////////////////////////////////////
	private void Awake()
	{
	}

	//////////////////////////////////////////////////////
	//	초기화
	//////////////////////////////////////////////////////
	private void Start()
	{
		GameManager.Instance.addGameManagerListener(this);
		// The markers are positioned before the gauge value is set, using the same limits that
		// maxValue is read from next.
		SetStarPosition();
		maxValue = GameManager.mapData.getScoreLimit(3);

		currentValue = 0;
		gaugeSpriteFilled.setPercent(percent, false);

		gameCompleted = false;
		// Scoring 0 once at startup sets every star to its background sprite and clears the score
		// label.
		addScore(0, 0);
	}
	
	public void SetStarPosition()
	{
		int width = gaugeSprite.width;
		int maxScore = GameManager.mapData.getScoreLimit(3);
		
		for (int i = 0; i < 3; i++)
		{
			int score = GameManager.mapData.getScoreLimit(i + 1);
			
			float percent = (float)score / maxScore;
			
			// Maps a fraction of the three-star score onto the gauge width, from -width/2 to
			// +width/2. For example, with width 400, a one-star limit of 300 and a maximum of
			// 1200, the fraction is 0.25 and x = -100.
			starSprites[i].transform.localPosition = new Vector3(width * (percent - 0.5f), starSprites[i].transform.localPosition.y, 0);
		}
	}
	
	//////////////////////////////////////////////////////
	//	IGameManager interface 구현
	//////////////////////////////////////////////////////
	public void timeTicked(int _second)
	{
	}
	
	//////////////////////////////////////////////////////
	//	계량기 갱신
	//////////////////////////////////////////////////////
	public void addScore(int _addedScore, int _currentScore)
	{
		currentValue = _currentScore;
		int starCount = GameManager.mapData.starCount(_currentScore);
		
		for (int i = 0; i < 3; i++)
		{
			if (i + 1 <= starCount)
			{
				// A star still showing its background sprite has just been earned, so the effect
				// and sound fire once per change rather than on every score update.
				if (starSprites[i].spriteName.CompareTo("small_star_bg") == 0)
				{
					GameSceneEffectManager effectManager = GameSceneEffectManager.Instance;
					
					if (effectManager != null)
					{
						effectManager.ShowEffect(effectManager.starGetEffect, starSprites[i].transform.position, 1);
					}

					GameSceneSound.Instance.playSound(EGameSceneSound.GetStar);
				}
				
				starSprites[i].spriteName = "small_star";
			}
			else
			{
				starSprites[i].spriteName = "small_star_bg";
			}
		}

		if (scoreLabel != null)
		{
			scoreLabel.text = _currentScore.ToString();
		}
		
		// Redraws the gauge on every score update, and here setPercent receives true, unlike the
		// initial false call in Start.
		gaugeSpriteFilled.setPercent(percent, true);
	}
	
	public void addCount(int _addedCount, int _currentCount)
	{
	}
	
	public void phaseCountAdded(int _addedPhaseCount, int _currentPhaseCount, ETileType _explosiveType)
	{
	}
	
	public void treasureCountChanged(int _treasureCount)
	{
	}
	
	public void bombShootCountChanged(int _delta, int _bombCount)
	{
	}
	
	public void marbleCountChanged(int _delta, int _marbleCount, int _marbleID)
	{
	}
	
	public void shadowCountChanged(int _delta, int _alienCount)
	{
	}
	
	public void blockCountChanged(int _delta, int _blockCount)
	{
	}
	
	public void dwarfCountChanged(int _delta, int _dwarfCount, int _reqDwarfCount)
	{
	}
	
	public void blockThrown(int _delta, int _thrownBlockCount)
	{
	}
	
	public void stockMoneyChanged(int _delta, int _stockMoney)
	{
	}

	public void endGame(int _finalScore, int _finalMoveCount, bool _isSuccess)
	{
	}

	public void goalSucceeded(EGameSuccessType _successType)
	{
	}

	public void tileMoveEnded()
	{
	}

	public void itemAction(EItemType _type, EItemStatus _status)
	{
	}

	public void endMoveAction()
	{
	}
	
	public void addTimbombCountdown(int _addedCount)
	{
	}

	public void missionCountChanged(int _curTotalMissionCount, int _maxTotalMissionCount, GameMissionChecker _checker)
	{
	}
	
	public void mirrorCountChanged(int _currentMirrorCount, int _maxMirrorCount)
	{
	}

	public void eachTileMoveEnded(bool isSwitch)
	{
	}
	
	////////////////////////////////////////////////////////////////////////
	//												Override
	////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////
	//	파괴 처리
	//////////////////////////////////////////////////////
	private void OnDestroy()
	{
		// Unregisters the listener that Start registered, so the GameManager does not keep calling
		// a destroyed component.
		GameManager.Instance.removeGameManagerListener(this);
	}
}

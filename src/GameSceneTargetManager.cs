/*
 * Tracks progress toward the stage goal and animates each gain from a tile to the goal display
 * before counting it. Start takes the goal type from the map data and sets the matching maximum.
 * getTarget refuses gains of other types, then either counts at once or launches a tween whose
 * object name carries the count; the tween-finished callback parses that count, adds it and
 * notifies GameManager. Full progress schedules setTargetToSuccessMode for goals other than score,
 * collection and explosive-bomb ones. That method switches the target to score so later gains go
 * to the score. setValues hands out current and maximum.
 */
using UnityEngine;
using System;

public class GameSceneTargetManager : MonoBehaviour {
	#region SINGLETON
	private static GameSceneTargetManager __instance;

	public static GameSceneTargetManager Instance {
		get {
			if (__instance == null)
			{
				__instance = FindObjectOfType<GameSceneTargetManager>();
			}
			return __instance;
		}
	}
	#endregion

	#region Data
	public GameObject objectStarGauge;
	public GameObject objectMission;
	public UISprite gaugeSprite;
	public UISprite gaugeUnderSprite;
    public GaugeSpriteFilled gaugeSpriteFilled;
    public GaugeSpriteFilled secondGaugeSprite;
	public TargetObjectManager targetObjectSet;

	/// <summary>
	/// Progress toward maxValue; gains are added here and never reset except in Start.
	/// </summary>
	private int currentValue;
	private int maxValue;
	private EGameSuccessType targetSuccessType;
	/// <summary>
	/// Set by success mode and checked before scheduling it, so success mode runs at most once per
	/// scene.
	/// </summary>
	bool gameCompleted;

	#endregion

	#region Wrapper Method
	/// <summary>
	/// Ratio clamped to at most 1, and 0 when maxValue is 0: 3 of 4 gives 0.75, 6 of 4 gives 1.
	/// </summary>
	float percent {
		get {
			if (maxValue == 0) {
				return 0f;
			}

			float p = (float)currentValue / (float)maxValue;
			if (p > 1f) {
				p = 1f;
			}

			return p;
		}
	}
	#endregion

	#region LogicPart
	void Start() {
		// The goal type is set before the counters are reset, so maxValue is already in place when
		// progress starts at 0.
		setTargetSuccessType(GameManager.mapData.firstSuccessType);
		currentValue = 0;
		gameCompleted = false;
	}

	void setTargetSuccessType(EGameSuccessType _type) {
		targetSuccessType = _type;
		
		// Each goal type takes its maximum from GameManager or the map data; score mode uses
		// getScoreLimit(3).
		switch (_type) {
		case EGameSuccessType.OverScore:
			maxValue = GameManager.mapData.getScoreLimit(3);
			break;
		case EGameSuccessType.RemoveShadow:
			maxValue = GameManager.Instance.getMaxAlienCount();
			break;
		case EGameSuccessType.AchieveMission:
			maxValue = GameManager.Instance.maxTotalMissionCount;
			break;
		case EGameSuccessType.ShootDwarf:
            maxValue = GameManager.Instance.reqDwarfCount;
			break;
		case EGameSuccessType.GatherMarble:
			maxValue = 1;
			break;
        case EGameSuccessType.BreakMirror:
            maxValue = GameManager.Instance.maxMirrorCount;
            break;
		case EGameSuccessType.CollectSomething:
			maxValue = GameManager.Instance.maxTotalMissionCount;
			break;
		case EGameSuccessType.MakeExplosiveBomb:
			maxValue = GameManager.Instance.maxTotalMissionCount;
			break;
		default:
			// GatherMarble and any type without a case complete after a single gain.
			maxValue = 1;
			break;
		}

		// Runs after maxValue is set, so targetObjectSet is told the type last.
		targetObjectSet.setSuccessType(_type);
	}

	//set complete
	public void setTargetToScoreMode() {
		// Recomputes maxValue from the score limit but leaves currentValue and gameCompleted
		// untouched.
		setTargetSuccessType(EGameSuccessType.OverScore);
	}

	public void setTargetToSuccessMode() {
		BackgroundGridMaker gm = BackgroundGridMaker.Instance;
		if (gm != null) {
			gm.gameSucceeded();
		}

		// Set before the effect calls so a pending check in addCurrentValue cannot schedule this
		// again.
		gameCompleted = true;
		targetSuccessType = EGameSuccessType.OverScore;	//스코어를 더할 때의 상태로 변경
		GameSceneEffectManager.Instance.resetTargetEffectToScore();

		targetObjectSet.endingEffectStart();
	}

	public void cancelSuccessMode() {
		// Only stops the ending effect; gameCompleted and the score target type stay as they are.
		targetObjectSet.endingEffectEnd();
	}

	//add to target
	public bool getTarget(EGameSuccessType _type, Tile _target, int _count = 1, bool chageBomb = false) {
		// Gains of a type other than the current target return false, so after success mode only
		// OverScore gains are accepted.
		if (_type != targetSuccessType) {
			return false;
		}

		// Mission-style gains also have to pass GameManager's check for this tile before they
		// count.
		if (_type == EGameSuccessType.AchieveMission || _type == EGameSuccessType.CollectSomething||_type == EGameSuccessType.MakeExplosiveBomb ) {
            if (!GameManager.Instance.checkCanAchieveMission(_target,true, chageBomb)) {

				return false;
			}
		}

		GameSceneEffectManager em = GameSceneEffectManager.Instance;
		if (em != null) {
			GameObject target = em.makeTargetEffect(_target.transform.localPosition);
			// Without an effect object there is nothing to fly, so the gain counts immediately.
			if (target == null) {
				addCurrentValue(_count);
				callProperCallbackToGameManager(_count);

				return true;
			}

			// Score gains aim along the gauge at percent times half its width plus jitter of up to
			// 40% of a tile width scaled by percent: with width 400 and percent 0.5 the aim is 100
			// units right, ±0.2 tile widths.
			float width = gaugeSprite.width;
			Vector3 bombSize = GameManager.Instance.GetTileSize();
			float randR = UnityEngine.Random.Range(bombSize.x * -0.4f * percent, bombSize.x * 0.4f * percent);
			Vector3 percentAdder = new Vector3(percent * width * 0.5f + randR, 0f, 0f);

			Vector3 targetPosition;
			if (_type == EGameSuccessType.OverScore) {
				targetPosition = gaugeSpriteFilled.transform.localPosition + targetObjectSet.transform.localPosition + percentAdder;
				if (objectStarGauge != null) {
					targetPosition += objectStarGauge.transform.localPosition;
				}
			} else if (objectMission != null) {
				targetPosition = objectMission.transform.localPosition + targetObjectSet.getCurrentTargetObjectPostion(_target);
			} else {
				targetPosition = gaugeSpriteFilled.transform.localPosition + targetObjectSet.transform.localPosition;
				if (objectStarGauge != null) {
					targetPosition += objectStarGauge.transform.localPosition;
				}
			}

			float distance = Vector3.Distance(_target.transform.localPosition, targetPosition);
			float randTime = UnityEngine.Random.Range(0, 0.25f);

			// Flight time grows with distance: 500 units gives 0.7 + 0.12 = 0.82 s plus up to 0.25
			// s random.
			float tweenTime = distance * 0.0014f + 0.12f + randTime;

			TweenPosition moveTween = TweenPosition.Begin(target, tweenTime, targetPosition);

			moveTween.steeperCurves = true;
			moveTween.method = UITweener.Method.EaseIn;
			moveTween.eventReceiver = this.gameObject;
			// Setting a component's name renames its GameObject, so the effect object becomes
			// "name:count" and targetMoveEffectEnded reads the count back from it.
			moveTween.name = moveTween.name + ":" + _count.ToString();
			// Taking the name from the delegate keeps the callback string in step with the
			// method's actual name.
			moveTween.callWhenFinished = ((Action<TweenPosition>)targetMoveEffectEnded).Method.Name;

			// Balanced by removePlayingEffectCount when the tween finishes.
			GameManager.Instance.addPlayingEffectCount(1);
		} else {
			addCurrentValue(_count);
			callProperCallbackToGameManager(_count);
		}

		return true;
	}

	void targetMoveEffectEnded(TweenPosition _move) {
		GameObject obj = _move.cachedTransform.gameObject;
		int count = 0;

		if (obj != null) {
			GameSceneEffectManager em = GameSceneEffectManager.Instance;
			if (em != null) {
				em.ShowEffect(em.targetEffectHit, obj.transform.localPosition);
			}

			// Strips the ":count" suffix, restoring the name before the object goes back to
			// GameObjectPool.
			string[] components = obj.name.Split(':');
			obj.name = components[0];

			string countStr = components[1];
			// TryParse leaves 0 on failure; a bad or nonpositive count is only logged and is still
			// added below.
			if (! int.TryParse(countStr, out count) || count <= 0) {
				CGLog.Warning("WRONG VALUE " + countStr);
			}

			GameObjectPool.Destroy(obj);
			GameManager.Instance.removePlayingEffectCount(1);
		} else {
			CGLog.Warning("CANNOT FIND MOVING OBJECT");
		}

		// Runs even when the object was missing, adding 0 so GameManager is still notified.
		addCurrentValue(count);
		callProperCallbackToGameManager(count);
	}

	void addCurrentValue(int _addedValue) {
		currentValue += _addedValue;
		//완료시 콜백 들어감
		if (percent >= 1f) {
			// Score, collection and explosive-bomb goals never schedule success mode here, and
			// gameCompleted blocks it once it has already run.
			if (targetSuccessType != EGameSuccessType.OverScore
			&& targetSuccessType != EGameSuccessType.CollectSomething
			&& targetSuccessType != EGameSuccessType.MakeExplosiveBomb
			&& !gameCompleted && !IsInvoking("setTargetToSuccessMode")) {
				targetObjectSet.checkAnimation();
				// The 0.6 s delay lets the check animation play first; it is scheduled only once
				// even if more gains arrive at full progress.
				Invoke("setTargetToSuccessMode", 0.6f);
			}
		}
	}

	void callProperCallbackToGameManager(int _deltaValue) {
		// Mission-type and BreakMirror callbacks ignore the delta; GatherMarble passes -1 as its
		// first argument together with the delta.
		switch (targetSuccessType) {
		case EGameSuccessType.OverScore:
			GameManager.Instance.addScore(_deltaValue);
			break;
		case EGameSuccessType.RemoveShadow:
			GameManager.Instance.setShadowRemoved(_deltaValue);
			break;
		case EGameSuccessType.GatherMarble:
			GameManager.Instance.addMarbleHaveCount( -1, _deltaValue);
			break;
		case EGameSuccessType.AchieveMission:
		case EGameSuccessType.CollectSomething:
		case EGameSuccessType.MakeExplosiveBomb:
			GameManager.Instance.addAllCheckedMission();
			GameManager.Instance.checkNextMissionEable();
			break;
		case EGameSuccessType.ShootDwarf:
			GameManager.Instance.addDwarfRemovedCount(_deltaValue);
			break;
        case EGameSuccessType.BreakMirror:
                GameManager.Instance.releaseStoredMirrorCount();
            break;
		}
	}
	#endregion

	#region Interface Method
	/// <summary>
	/// Exposes both values at once, typically for drawing the gauge.
	/// </summary>
	public void setValues(out int _current, out int _max) {
		_current = currentValue;
		_max = maxValue;
	}
	#endregion
}

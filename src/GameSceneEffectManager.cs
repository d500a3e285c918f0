using UnityEngine;
using System;

/// <summary>
/// The game scene's effects: the particle samples of tiles, bombs, obstacles, the boss and
/// the ending, and the prefab effects (bomb making, flyers, target flights). Positions are
/// local to the board unless a caller says otherwise.
/// </summary>
public class GameSceneEffectManager : SceneEffectManager {

	/// <summary>
	/// The scene's manager when it is the game scene's one, else null.
	/// </summary>
	public static new GameSceneEffectManager Instance {
		get { return SceneEffectManager.Instance as GameSceneEffectManager; }
	}

	// tiles and obstacles
	public ParticleSystem m3Effect;
	public ParticleSystem breakIce;
	public ParticleSystem breakVirus;
	public ParticleSystem breakWeakVirus;
	public ParticleSystem removeWire;
	public ParticleSystem removeSpiderWeb;
	public ParticleSystem removeBush;
	public ParticleSystem removeVirusBush;
	public ParticleSystem rock;
	public ParticleSystem cauldronBubbleEffect;
	public ParticleSystem swampEatBomb;
	public ParticleSystem objTimeBombEndEffect;
	public ParticleSystem objTimeBombMovecount3Effect;
	public ParticleSystem objTimeBombRemoveEffect;
	public ParticleSystem hintEffect;
	public ParticleSystem shuffle;

	// bombs and explosives
	public ParticleSystem normalAim;
	public ParticleSystem comboAim;
	public ParticleSystem comboOnEffect;
	public ParticleSystem checkEffect;
	public ParticleSystem m4MakeEffect;
	public ParticleSystem m4CenterEffect;
	public ParticleSystem m5Effect;
	public ParticleSystem m6Effect;
	public ParticleSystem m6CenterEffect;
	public ParticleSystem decayArea;
	public ParticleSystem decayBlackFlyer;

	// boss, targets and ending
	public ParticleSystem bossAttack;
	public ParticleSystem bossAttacked;
	public ParticleSystem targetEffectHit;
	public ParticleSystem starGetEffect;
	public ParticleSystem moveupItemEffect;
	public ParticleSystem endingUITwinkle;
	public ParticleSystem endingFlyToBlock;
	public ParticleSystem endingBlockDisappear;

	// prefab effects
	public GameObject objM4Effect;
	public GameObject objM5FlyerEffect;
	public GameObject objM5MakeEffect;
	public GameObject objM6MakeEffect;
	public GameObject objNuclearMakeEffect;
	public GameObject objDecayAimed;
	public GameObject objPickaxeUse;
	public GameObject objGameEnding;
	public GameObject objComboEffect;
	public GameObject objCrossEffect;
	public GameObject objDiagonalEffect;
	public GameObject objBigBombEffect;
	public GameObject objEggBreakEffect;
	public GameObject objEggHatchEffect;
	// what flies to the goal gauge: the mission's until the goal is reached, then the score's
	public GameObject objTargetEffect;
	public GameObject objScoreTargetEffect;

	private bool targetEffectIsScore = false;

	/// <summary>
	/// Sends a pooled copy of _obj from _start to _end over _time; _onEnded (a method of a
	/// component) is called with the tween when it lands and returns the copy to the pool.
	/// </summary>
	public TweenPosition MakeFlyingEffect(GameObject _obj, Vector3 _start, Vector3 _end, float _time, Action<TweenPosition> _onEnded) {
		GameObject go = GameObjectPool.Instantiate(_obj);
		go.transform.parent = gameObject.transform;
		go.transform.localScale = _obj.transform.localScale;
		go.transform.localPosition = _start;
		setObjectLoop(go, true);
		keepEffectObject(go);

		TweenPosition tween = TweenPosition.Begin(go, _time, _end);
		Component receiver = _onEnded.Target as Component;
		if(receiver != null) {
			tween.eventReceiver = receiver.gameObject;
			tween.callWhenFinished = _onEnded.Method.Name;
		}
		return tween;
	}

	/// <summary>
	/// The object that flies from a collected tile to the goal; the caller moves it and
	/// returns it to the pool. Null when the scene has none, and the goal counts at once.
	/// </summary>
	public GameObject makeTargetEffect(Vector3 _pos) {
		GameObject sample = targetEffectIsScore ? objScoreTargetEffect : objTargetEffect;
		if(sample == null) {
			return null;
		}
		return makeEffectObj(sample, _pos, gameObject, false, false);
	}

	/// <summary>
	/// Once the goal is reached, collected tiles fly to the score instead.
	/// </summary>
	public void resetTargetEffectToScore() {
		targetEffectIsScore = true;
	}

	/// <summary>
	/// A tile hit by a bomb.
	/// </summary>
	public void makeComboEffect(Vector3 _pos) {
		makeEffectObj(objComboEffect, _pos, gameObject);
	}

	/// <summary>
	/// The start of a combined bomb: diagonal lines for Diagonal, a cross for the others.
	/// </summary>
	public void makeCrossEffect(Vector3 _pos, EAnimatingType _type) {
		GameObject sample = (_type == EAnimatingType.Diagonal) ? objDiagonalEffect : objCrossEffect;
		makeEffectObj(sample, _pos, gameObject);
	}

	public void ShowBicBombEffect(Vector3 _pos) {
		makeEffectObj(objBigBombEffect, _pos, gameObject);
	}

	/// <summary>
	/// An egg that breaks (_broken) or hatches into a lizard.
	/// </summary>
	public void eggDestoryAnimation(Vector3 _pos, bool _broken) {
		makeEffectObj(_broken ? objEggBreakEffect : objEggHatchEffect, _pos, gameObject);
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays a scene's particle and prefab effects. Each scene has one (IntroSceneEffectManager,
/// MapSceneEffectManager, GameSceneEffectManager) holding that scene's effect samples; the
/// copies made here are children of the manager unless a parent is given, and are removed
/// with destroyAllEffects when the scene changes.
/// </summary>
public class SceneEffectManager : MonoBehaviour {

	private static SceneEffectManager __instance;
	/// <summary>
	/// Found with FindObjectOfType on first use and cleared in OnDestroy, so the next scene's
	/// manager is found again.
	/// </summary>
	public static SceneEffectManager Instance {
		get {
			if(__instance == null) {
				__instance = GameObject.FindObjectOfType<SceneEffectManager>();
			}
			return __instance;
		}
	}

	/// <summary>
	/// How long a one-shot effect stays before it is removed.
	/// </summary>
	protected const float effectLifeTime = 3.0f;

	protected List<GameObject> effectObjectList = new List<GameObject>();

	public ParticleSystem ShowEffect(ParticleSystem _ps, Vector3 _pos) {
		return ShowEffect(_ps, _pos, true, false, null, 0);
	}

	/// <summary>
	/// _positionType 0 places the effect at a local position, 1 at a world position.
	/// </summary>
	public ParticleSystem ShowEffect(ParticleSystem _ps, Vector3 _pos, int _positionType) {
		return ShowEffect(_ps, _pos, true, false, null, _positionType);
	}

	public ParticleSystem ShowEffect(ParticleSystem _ps, Vector3 _pos, bool _play) {
		return ShowEffect(_ps, _pos, _play, false, null, 0);
	}

	public ParticleSystem ShowEffect(ParticleSystem _ps, Vector3 _pos, bool _play, bool _loop) {
		return ShowEffect(_ps, _pos, _play, _loop, null, 0);
	}

	/// <summary>
	/// Copies the sample under _parent (the manager when null). An effect that plays at once
	/// and does not loop removes itself after effectLifeTime; one that loops, or that the
	/// caller plays itself, is the caller's to destroy.
	/// </summary>
	public ParticleSystem ShowEffect(ParticleSystem _ps, Vector3 _pos, bool _play, bool _loop, GameObject _parent, int _positionType) {
		GameObject parent = (_parent != null) ? _parent : gameObject;
		GameObject go = Instantiate(_ps.gameObject) as GameObject;
		go.SetActive(true);
		go.transform.parent = parent.transform;
		go.transform.localScale = _ps.transform.localScale;
		if(_positionType == 1) {
			go.transform.position = _pos;
		}else {
			go.transform.localPosition = _pos;
		}

		ParticleSystem ps = go.GetComponent<ParticleSystem>();
		setObjectLoop(go, _loop);

		if(_play) {
			ps.Play();
			if(!_loop) {
				Destroy(go, effectLifeTime);
			}
		}
		keepEffectObject(go);
		return ps;
	}

	/// <summary>
	/// Makes a pooled copy of an effect prefab at _pos under _parent. With _selfDestroy it
	/// goes back to the pool by its SelfDestroyTimer (the prefab's own, or one added with the
	/// default time); otherwise the caller removes it.
	/// </summary>
	public GameObject makeEffectObj(GameObject _obj, Vector3 _pos, GameObject _parent, bool _selfDestroy = true, bool _loop = false) {
		GameObject go = GameObjectPool.Instantiate(_obj);
		go.transform.parent = (_parent != null) ? _parent.transform : gameObject.transform;
		go.transform.localScale = _obj.transform.localScale;
		go.transform.localPosition = _pos;

		setObjectLoop(go, _loop);

		if(_selfDestroy) {
			if(go.GetComponent<SelfDestroyTimer>() == null) {
				go.AddComponent<SelfDestroyTimer>();
			}
		}
		keepEffectObject(go);
		return go;
	}

	/// <summary>
	/// Remembers the object for destroyAllEffects, dropping the ones already gone; a pooled
	/// object that comes back is kept once.
	/// </summary>
	protected void keepEffectObject(GameObject _go) {
		effectObjectList.RemoveAll(o => o == null);
		if(!effectObjectList.Contains(_go)) {
			effectObjectList.Add(_go);
		}
	}

	/// <summary>
	/// Turns looping on or off for every particle system in the object.
	/// </summary>
	public static void setObjectLoop(GameObject _obj, bool _loop) {
		if(_obj == null) {
			return;
		}
		ParticleSystem[] list = _obj.GetComponentsInChildren<ParticleSystem>(true);
		foreach(ParticleSystem ps in list) {
			ps.loop = _loop;
		}
	}

	/// <summary>
	/// Removes every effect made here that still exists.
	/// </summary>
	public virtual void destroyAllEffects() {
		foreach(GameObject go in effectObjectList) {
			if(go != null) {
				Destroy(go);
			}
		}
		effectObjectList.Clear();
	}

	protected virtual void OnDestroy() {
		// Clearing the static keeps Instance from returning a destroyed manager.
		if(__instance == this) {
			__instance = null;
		}
	}
}

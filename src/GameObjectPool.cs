using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses objects made from the same prefab. Destroy on a pooled object only deactivates it and
/// keeps it for the next Instantiate of its prefab, which activates it again so its OnEnable resets
/// it. Objects that did not come from the pool are destroyed as usual. Pooled objects destroyed
/// with their parent or scene are skipped.
/// </summary>
public class GameObjectPool
{
	// instance id of a pooled object -> instance id of its prefab
	private static Dictionary<int, int> prefabIdOfObject = new Dictionary<int, int>();
	// instance id of a prefab -> its deactivated objects
	private static Dictionary<int, List<GameObject>> freeObjects = new Dictionary<int, List<GameObject>>();
	// instance id of a pooled object -> the frame it was given back in
	private static Dictionary<int, int> freedFrameOfObject = new Dictionary<int, int>();
	
	public static GameObject Instantiate(GameObject _prefab) {
		int prefabId = _prefab.GetInstanceID();
		
		List<GameObject> freeList;
		if(freeObjects.TryGetValue(prefabId, out freeList)) {
			for(int i = freeList.Count - 1; i >= 0; i--) {
				GameObject reused = freeList[i];
				// As with Destroy, an object given back is free only after that frame: the call
				// that gave it back may still be running in it.
				if(reused != null && freedFrameOfObject[reused.GetInstanceID()] == Time.frameCount) {
					continue;
				}
				freeList.RemoveAt(i);
				if(reused == null) {
					continue;
				}
				reused.SetActive(true);
				return reused;
			}
		}
		
		GameObject newObject = Object.Instantiate(_prefab);
		newObject.SetActive(true);
		prefabIdOfObject[newObject.GetInstanceID()] = prefabId;
		return newObject;
	}
	
	public static TM Instantiate<TM>(GameObject _prefab) where TM : Component {
		GameObject obj = Instantiate(_prefab);
		return obj.GetComponent<TM>();
	}
	
	public static void Destroy(GameObject _object) {
		if(_object == null) {
			return;
		}
		
		int prefabId;
		if(!prefabIdOfObject.TryGetValue(_object.GetInstanceID(), out prefabId)) {
			Object.Destroy(_object);
			return;
		}
		
		List<GameObject> freeList;
		if(!freeObjects.TryGetValue(prefabId, out freeList)) {
			freeList = new List<GameObject>();
			freeObjects.Add(prefabId, freeList);
		}
		if(freeList.Contains(_object)) {
			return;
		}
		
		_object.SetActive(false);
		freedFrameOfObject[_object.GetInstanceID()] = Time.frameCount;
		freeList.Add(_object);
	}
}

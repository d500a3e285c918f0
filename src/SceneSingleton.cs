using UnityEngine;

/// <summary>
/// One instance of T per scene. Instance returns the scene's T, or makes a new object with a T on
/// it when the scene has none. An instance goes away with its scene unless the subclass keeps it
/// with DontDestroyOnLoad. Once the application quits, Instance answers null instead of making a
/// new one, so OnDestroy handlers that check for null skip their clean-up.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
	private static bool applicationIsQuitting = false;
	
	public static T Instance {
		get {
			if(applicationIsQuitting) {
				return null;
			}
			
			if(instance == null) {
				instance = FindObjectOfType(typeof(T)) as T;
				if(instance == null) {
					GameObject obj = new GameObject(typeof(T).ToString());
					instance = obj.AddComponent<T>();
				}
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Subclasses that declare their own OnApplicationQuit hide this one.
	/// </summary>
	protected virtual void OnApplicationQuit() {
		applicationIsQuitting = true;
	}
}

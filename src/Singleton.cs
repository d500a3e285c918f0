using UnityEngine;

/// <summary>
/// One instance of T for the whole run. Instance returns the existing T or makes one on a new
/// object, and keeps it across scene loads; no scene places these managers. Once the application
/// quits, Instance answers null instead of making a new one.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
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
				DontDestroyOnLoad(instance.gameObject);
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

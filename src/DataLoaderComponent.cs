using UnityEngine;

/// <summary>
/// Sits on the object whose scripts wait for the game data. sendMessageLoadEnded tells this object
/// and its children that loading has ended ("dataLoadEnded"), as after a finished load.
/// </summary>
public class DataLoaderComponent : MonoBehaviour
{
	public void sendMessageLoadEnded() {
		CGLog.Normal("DATA LOAD ENDED: " + gameObject.name);
		gameObject.BroadcastMessage("dataLoadEnded", SendMessageOptions.DontRequireReceiver);
	}
}

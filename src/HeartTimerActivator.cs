/*
 * Feeds frame time to UserDataManager.updateLoop each frame and handles app pause: on pause it
 * cancels, then reschedules the heart notification so only one is pending, and saves the time; on
 * resume it cancels the notification and restores the saved time.
 */
using UnityEngine;

public class HeartTimerActivator : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		UserDataManager manager = UserDataManager.Instance;
		manager.updateLoop(Time.deltaTime);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		CGLog.Normal("OnApplicationPause: " + pauseStatus);

		if (pauseStatus)
		{
			UserDataManager.Instance.CancelScheduleHeartPushNotification();
			UserDataManager.Instance.scheduleHeartPushNotification();
			UserDataManager.Instance.saveTimeForBackground();

			EventLogManager.sharedManager.onPause();
		}
		else
		{
			UserDataManager.Instance.CancelScheduleHeartPushNotification();
			
			UserDataManager.Instance.loadSavedTimeOnForeground();
			EventLogManager.sharedManager.onResume();
		}
	}

	void OnDestroy(){
		FlurryLogManager.sharedManager.onStop ();
	}
}

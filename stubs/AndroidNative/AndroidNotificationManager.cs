// Android Native plugin stand-in (AndroidNotificationManager): local notifications get an id; nothing is shown.
public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	int lastId;

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		return ++lastId;
	}

	public void CancelLocalNotification(int id, bool clearFromPrefs = true)
	{
	}

	public void CancelAllLocalNotifications()
	{
	}
}

// Android Native plugin stand-in (AndroidNotificationManager): local notifications are recorded, nothing is shown.
using System.Collections.Generic;

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	public class LocalNotification
	{
		public int id;
		public string title;
		public string message;
		public int seconds;
	}

	public readonly List<LocalNotification> scheduled = new List<LocalNotification>();
	int lastId;

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		LocalNotification n = new LocalNotification();
		n.id = ++lastId;
		n.title = title;
		n.message = message;
		n.seconds = seconds;
		scheduled.Add(n);
		return n.id;
	}

	public void CancelLocalNotification(int id, bool clearFromPrefs = true)
	{
		scheduled.RemoveAll(n => n.id == id);
	}

	public void CancelAllLocalNotifications()
	{
		scheduled.Clear();
	}
}

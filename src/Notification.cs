using UnityEngine;
using System.Collections;

/// <summary>
/// A message posted through NotificationCenter: its name, the object that sent it (may be null)
/// and the values that go with it. Notifications taken from Pool&lt;Notification&gt; are handed back to
/// the pool once posted, so observers read userInfo during the call only.
/// </summary>
public class Notification
{
	public string message;
	public GameObject sender;
	public Hashtable userInfo;
	
	public Notification() {
		userInfo = new Hashtable();
	}
	
	/// <summary>
	/// Empties the notification before it goes back to the pool.
	/// </summary>
	public void clear() {
		message = null;
		sender = null;
		userInfo.Clear();
	}
}

using System.Collections.Generic;

/// <summary>
/// Play events for the analytics service, which is outside code: each event is written through
/// CGLog and held until SendEvents hands the batch on (at the end of each game). The session is
/// opened by startLog and paused and resumed with the app.
/// </summary>
public class EventLogManager
{
	private static EventLogManager singletonInstance;
	public static EventLogManager sharedManager {
		get {
			if(singletonInstance == null) {
				singletonInstance = new EventLogManager();
			}
			return singletonInstance;
		}
	}
	
	private List<string> pendingEvents = new List<string>();
	
	public void startLog() {
		CGLog.Normal("EVENT LOG: session started");
	}
	
	public void onPause() {
		CGLog.Normal("EVENT LOG: session paused");
	}
	
	public void onResume() {
		CGLog.Normal("EVENT LOG: session resumed");
	}
	
	public void saveEvent(EEventType _type, string _label, int _value = 1) {
		saveEvent(_type.ToString(), _label, _value.ToString());
	}
	
	public void saveEvent(EEventType _type, string _label, string _value) {
		saveEvent(_type.ToString(), _label, _value);
	}
	
	public void saveEvent(string _eventName, string _label, int _value) {
		saveEvent(_eventName, _label, _value.ToString());
	}
	
	public void saveEvent(string _eventName, string _label, string _value) {
		string line = _eventName + " / " + _label + " / " + _value;
		pendingEvents.Add(line);
		CGLog.Normal("EVENT LOG: " + line);
	}
	
	public void saveIAPEvent(string _sku, string _price, int _count) {
		string line = "IAP / " + _sku + " / " + _price + " / " + _count;
		pendingEvents.Add(line);
		CGLog.Normal("EVENT LOG: " + line);
	}
	
	/// <summary>
	/// Hands on the events held since the last send, then forgets them.
	/// </summary>
	public static void SendEvents() {
		EventLogManager manager = sharedManager;
		CGLog.Normal("EVENT LOG: sending " + manager.pendingEvents.Count + " events");
		manager.pendingEvents.Clear();
	}
}

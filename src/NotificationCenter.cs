using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Delivers named notifications to the observers added for that name, in the order they were added.
/// An observer added with a sender only hears notifications from that sender. Delayed posts are
/// delivered by a coroutine on this object, so they are dropped if the scene changes first.
/// Each posted notification goes back to Pool&lt;Notification&gt; after delivery.
/// </summary>
public class NotificationCenter : SceneSingleton<NotificationCenter>
{
	public delegate void Observer(Notification _notification);
	
	private class ObserverEntry
	{
		public Observer observer;
		public string name;
		public GameObject sender;
	}
	
	private List<ObserverEntry> observerList = new List<ObserverEntry>();
	
	/// <summary>
	/// The same observer may be added for several names; adding it again for the same name and
	/// sender changes nothing.
	/// </summary>
	public void AddObserver(Observer _observer, string _name, GameObject _sender = null) {
		foreach(ObserverEntry added in observerList) {
			if(added.observer == _observer && added.name == _name && added.sender == _sender) {
				return;
			}
		}
		
		ObserverEntry entry = new ObserverEntry();
		entry.observer = _observer;
		entry.name = _name;
		entry.sender = _sender;
		observerList.Add(entry);
	}
	
	/// <summary>
	/// Removes the observer from every name. A new delegate made from the same method of the same
	/// object counts as the same observer.
	/// </summary>
	public void RemoveObserver(Observer _observer) {
		observerList.RemoveAll(entry => entry.observer == _observer);
	}
	
	public void PostNotification(string _name) {
		PostNotification(_name, null, 0f);
	}
	
	public void PostNotification(string _name, Dictionary<string, object> _userInfo) {
		PostNotification(_name, _userInfo, 0f);
	}
	
	public void PostNotification(string _name, Dictionary<string, object> _userInfo, float _delay) {
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = _name;
		if(_userInfo != null) {
			foreach(KeyValuePair<string, object> pair in _userInfo) {
				notification.userInfo[pair.Key] = pair.Value;
			}
		}
		PostNotification(notification, _delay);
	}
	
	public void PostNotification(Notification _notification) {
		PostNotification(_notification, 0f);
	}
	
	public void PostNotification(Notification _notification, float _delay) {
		if(_notification == null) {
			return;
		}
		
		if(_delay > 0f) {
			StartCoroutine(postLater(_notification, _delay));
		}
		else {
			deliver(_notification);
		}
	}
	
	private IEnumerator postLater(Notification _notification, float _delay) {
		yield return new WaitForSeconds(_delay);
		deliver(_notification);
	}
	
	/// <summary>
	/// Works on a copy of the list, so observers may add or remove observers while being called.
	/// One removed during this delivery is not called any more. Observers whose object has been
	/// destroyed are dropped without a call.
	/// </summary>
	private void deliver(Notification _notification) {
		List<ObserverEntry> targets = new List<ObserverEntry>();
		foreach(ObserverEntry entry in observerList) {
			if(entry.name != _notification.message) {
				continue;
			}
			if(entry.sender != null && entry.sender != _notification.sender) {
				continue;
			}
			targets.Add(entry);
		}
		
		foreach(ObserverEntry entry in targets) {
			if(!observerList.Contains(entry)) {
				continue;
			}
			
			if(entry.observer.Target is Object && (Object)entry.observer.Target == null) {
				observerList.Remove(entry);
				continue;
			}
			
			entry.observer(_notification);
		}
		
		_notification.clear();
		Pool<Notification>.Release(_notification);
	}
}

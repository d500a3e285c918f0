// Engine stand-in (UnityEngine.AndroidJavaClass, AndroidJavaObject, LocalNotification): no Java VM and no
// device here: Java calls find no activity and local notifications are only remembered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { throw new Exception("no Java VM: " + methodName); }

		public T Call<T>(string methodName, params object[] args) { return default(T); }

		public T GetStatic<T>(string fieldName) { return default(T); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public class LocalNotification
	{
		// Pending notifications by key: when, title, text.
		public static readonly Dictionary<string, (DateTime time, string title, string message)> pending = new Dictionary<string, (DateTime, string, string)>();

		public static void AddPushNotification(DateTime time, string title, string message, string key) { pending[key] = (time, title, message); }

		public static void RemovePushNotification(string key) { pending.Remove(key); }
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The server's clock in Unix seconds. Each reply that carries "servertime" (milliseconds) sets it,
/// and it runs on with the game's real time in between. Until the first reply it follows the
/// device clock.
/// </summary>
public class ServerTimeManager : Singleton<ServerTimeManager>
{
	private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	
	private double serverTimeAtSet;
	private float realtimeAtSet;
	
	void Awake() {
		serverTimeAtSet = ToUnixTime(DateTime.Now);
		realtimeAtSet = Time.realtimeSinceStartup;
	}
	
	public double serverTime {
		get {
			return serverTimeAtSet + (Time.realtimeSinceStartup - realtimeAtSet);
		}
	}
	
	public void setServerTime(Dictionary<string, object> _data) {
		if(_data == null || !_data.ContainsKey("servertime")) {
			return;
		}
		
		serverTimeAtSet = Convert.ToInt64(_data["servertime"]) / 1000.0;
		realtimeAtSet = Time.realtimeSinceStartup;
		CGLog.Normal("SERVER TIME : " + serverTimeAtSet);
	}
	
	/// <summary>
	/// Whole seconds since 1970-01-01 UTC. A local time is converted to UTC first.
	/// </summary>
	public static long ToUnixTime(DateTime _time) {
		return (long)(_time.ToUniversalTime() - unixEpoch).TotalSeconds;
	}
	
	/// <summary>
	/// The local time of the given Unix seconds.
	/// </summary>
	public static DateTime FromUnixTime(long _unixTime) {
		return unixEpoch.AddSeconds(_unixTime).ToLocalTime();
	}
}

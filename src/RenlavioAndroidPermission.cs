using System;

/// <summary>
/// Runtime permission checks. Off an Android device there is nothing to grant: every permission
/// counts as given, and a request answers granted at once.
/// </summary>
public class RenlavioAndroidPermission
{
	public static bool IsPermitted(string _permission) {
		return true;
	}
	
	public static void RequestPremission(string _permission, Action _onGranted, Action _onDenied) {
		CGLog.Normal("PERMISSION REQUEST: " + _permission);
		if(_onGranted != null) {
			_onGranted();
		}
	}
}

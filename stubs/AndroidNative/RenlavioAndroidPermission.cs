// Android permission plugin stand-in (RenlavioAndroidPermission): off a device every permission counts as given; a request answers granted at once.
using System;
using UnityEngine;

public class RenlavioAndroidPermission
{
	public static bool IsPermitted(string _permission) {
		return true;
	}
	
	public static void RequestPremission(string _permission, Action _onGranted, Action _onDenied) {
		Debug.Log("PERMISSION REQUEST: " + _permission);
		if(_onGranted != null) {
			_onGranted();
		}
	}
}

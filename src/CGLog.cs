using UnityEngine;

/// <summary>
/// The game's logger over Debug.Log. Normal lines are written only while logging is on; warnings
/// and errors are always written. The same switch turns on the board dumps of TileManager.
/// </summary>
public class CGLog
{
	public static CGLog _singleton = new CGLog();
	
	public bool logging = false;
	
	public static void Normal(string _s) {
		if(_singleton.logging == false) {
			return;
		}
		Debug.Log(_s);
	}
	
	public static void Warning(string _s) {
		Debug.LogWarning(_s);
	}
	
	public static void Error(string _s) {
		Debug.LogError(_s);
	}
}

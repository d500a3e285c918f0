/*
 * On click, logs the GameManager's current game status, and falls back to a CGLog warning when
 * LogManager.Log returns false.
 */
using UnityEngine;

public class StatusDebugButton : MonoBehaviour
{
	void OnClick()
	{
		string str = "CURRENT STATUS : " + GameManager.Instance.gameStatus.ToString();
		
		if (!LogManager.Log(str))
		{
			CGLog.Warning(str);
		}
	}
}

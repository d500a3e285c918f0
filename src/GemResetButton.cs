/*
 * On click, resets the user's money through the shared user data manager.
 */
using UnityEngine;

public class GemResetButton : MonoBehaviour {
	void OnClick()
	{
		UserDataManager.Instance.resetMoney();
	}
}

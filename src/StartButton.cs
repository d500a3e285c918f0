/*
 * On click, stores whether this button starts the test version, then loads the "map new" scene.
 */
using UnityEngine;

public class StartButton : MonoBehaviour
{
	public bool testVersion;

    void OnClick()
    {
		UserDataManager.Instance.isTestVersion = testVersion;
		Application.LoadLevel("map new");
    }
}

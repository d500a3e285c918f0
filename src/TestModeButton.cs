/*
 * Toggles test mode on click, shows "TEST ON !" or "TEST OFF.", stores the flag in user data and
 * asks any data loader found to report that loading ended.
 */
using UnityEngine;

public class TestModeButton : MonoBehaviour 
{

	public bool testMode = false;
	
	public UILabel label;
	
	void OnClick()
	{
		testMode = !testMode;
		
		string status = "TEST ";
		
		if(testMode)
			status += "ON !";
		else
			status += "OFF.";
		
		label.text = status;
		
		UserDataManager.Instance.isTestVersion = testMode;

		DataLoaderComponent loader = FindObjectOfType(typeof(DataLoaderComponent)) as DataLoaderComponent;
		
		if(loader != null)
			loader.sendMessageLoadEnded();
	}
}

using UnityEngine;

/// <summary>
/// Both buttons just close the popup; it performs no connect action of its own.
/// </summary>
public class FacebookConnectPopup : PopupNormalBig 
{
	public UILabel buttonLabel;
	
	
	protected override void initPopup ( )
	{
		base.initPopup();		
	}
	
	void OnDestroy() 
	{
		
	}
	
	public void okButtonClicked()
	{
		// Popup 아웃 처리를 해준다.
		moveOut(true);
	}
	
	public void closeButtonClicked()
	{
		// Popup 아웃 처리를 해준다.
		moveOut(true);
	}
}

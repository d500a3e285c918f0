/*
 * Sets the popup's label text and hides the popup when its close button is clicked.
 */
using UnityEngine;

public class BuyCompletePopup : MonoBehaviour {
	public UILabel titleLabel;
	
	public string titleString
	{
		set	
		{
			titleLabel.text = value;
		}
	}
	
	public void closeButtonClicked()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Steps through a list of tip images on a popup: each OK press shows the next texture, and the
 * press after the last tip closes the popup. On the last tip, the button text changes to "got it"
 * through the localization key, or through plain text when the label has no UILocalize.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionTipPopup : PopupNormalBig {
	public UITexture currentTipTexture;
	public List<Texture2D> tipTextureList;

	private int currentTipIndex;
	public UILabel buttonLabel;

	protected override void initPopup() { 
		base.initPopup();

		UILocalize localizeComponent = buttonLabel.GetComponent< UILocalize >();
		// Without a UILocalize component, the label gets a fixed English caption.
		if( localizeComponent == null ) {
			buttonLabel.text = "Next";
		}
	}

	/// <summary>
	/// The index starts at 0 and is raised before each check. With 3 tips, presses move to index 1,
	/// then to 2, where the label changes, then to 3, where the popup closes.
	/// </summary>
	public void okButtonClicked() {
		currentTipIndex++;
		

		if(currentTipIndex == tipTextureList.Count - 1) {
			UILocalize localizeComponent = buttonLabel.GetComponent< UILocalize >();
			if( localizeComponent != null ) {
					string standardKey = "gotit";
					localizeComponent.key = standardKey;
					// Changing the key alone leaves the text as it was. OnLocalize makes the label
					// look up the new key.
					localizeComponent.gameObject.SendMessage("OnLocalize");
			}
			else {
				buttonLabel.text = "Got it!";
			}
		}
		
		// The index has passed the last texture, so the popup closes and nothing is indexed out of
		// range.
		if(currentTipIndex >= tipTextureList.Count) {
			moveOut (true);

			return;
		}
		
		Texture tip = tipTextureList[currentTipIndex];
		currentTipTexture.mainTexture = tip;
	}
	
	public void closeButtonClicked() {
		moveOut (true);
	}
}

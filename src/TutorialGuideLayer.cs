/*
 * Runs one guide dialogue step. When it receives tutorial data, it loads an optional animation
 * prefab and splits the dialogue into message text and button text. It also picks the character
 * face, fills both labels and asks the manager to pause as the data says. The OK button is kept
 * off screen for one second, so the step cannot be dismissed at once. Clicking it ends the step
 * through the base class.
 */
using UnityEngine;

public class TutorialGuideLayer : TutorialLayer {

	public UILabel label;
	public UISprite faceSprite;
	
	public UILabel buttonLabel;
	private string buttonString;
	private string labelString;
	
	public UIButton okButton;
	public GameObject objectAnimationLayer;
	
	protected override void initLayer () {
		base.initLayer();
	}
	
	public override void setTutorialData (TutorialData _data) {
		base.setTutorialData (_data);
		
		// Moving the button down 1000 units hides it until ShowOkButton adds the same offset back
		// one second later.
		okButton.transform.localPosition += new Vector3(0, -1000, 0);
		SetTutorialAnimation(_data.etcData);
		
		// Dialogue has the form "message#button", for example "Tap here#Got it". Without a '#',
		// the index below throws and the exception is swallowed, so buttonString keeps its earlier
		// value. On a new layer that value is null, and setTextLate then uses the localized
		// "click_continue".
		string[] seperated = _data.dialogue.Split('#');
		
		try {
			buttonString = seperated[1];
		} catch (System.Exception) {
		}
		labelString = seperated[0];
		
		// set face sprite 
		string spriteName = "tutorial_dwarf_big_";
		switch (_data.faceType) {
		case ETutorialFaceType.Normal:
			spriteName += "normal";
			break;
			
		case ETutorialFaceType.Smile:
			spriteName += "happy";
			break;
			
		case ETutorialFaceType.Sad:
			spriteName += "sad";
			break;
		}
		faceSprite.spriteName = spriteName;
		
		buttonLabel.alpha = 0;
		label.alpha = 0;
		
		if (Localization.language == "Japanese") {
			label.fontSize = 18;
		}
		
		SoundManager.playGameSceneSound(EGameSceneSound.TutorialPopupAppear);
		
		Invoke ("ShowOkButton", 1f);
		setTextLate();
	}
	
	public void setTextLate () {
		if (! string.IsNullOrEmpty(buttonString))		
			buttonLabel.text = buttonString;
		else 
			buttonLabel.text = Localization.Get("click_continue");
		
		label.text = labelString;
		
		buttonLabel.alpha = 1f;
		label.alpha = 1f;
		
		stopGame ();
	}
	
	private void SetTutorialAnimation(string key) {
		// If no prefab exists for the key, nothing is added.
		string path = "Prefab/Animation/tutorial_" + key;
		GameObject temp = Resources.Load(path) as GameObject;
		
		if (temp == null) return;
		
		GameObject ani = NGUITools.AddChild(objectAnimationLayer, temp);	
	}
	
	private void ShowOkButton () {
		okButton.transform.localPosition += new Vector3(0, 1000, 0);
	}
	
	public void okButtonClicked () {		
		tutorialEnd();
	}
}

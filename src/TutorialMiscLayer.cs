/*
 * A tutorial layer whose setTutorialType hides all three sprites by setting their alpha to 0,
 * whatever type is passed.
 */
using UnityEngine;

public class TutorialMiscLayer : TutorialLayer {
	
	public UISprite uiShowSprite;
	public UISprite darkUIShowSprite;
	public UISprite dark;

	public void setTutorialType (ETutorialType _type) {
		uiShowSprite.alpha = 0;
		dark.alpha = 0;
		darkUIShowSprite.alpha = 0;
	}
}

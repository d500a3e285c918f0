/*
 * A popup whose OK handler sends "tutorialTestPopupClosed" to messageReceiver, if one is set, and
 * then destroys its own game object.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialTestPopup : MonoBehaviour {
	
	public UIButton okButton;
	public GameObject animationObject;
	
	public GameObject messageReceiver;
	
	void Awake () {
		
	}
	
	public void setTileList (List<Tile> _tiles) {
		
	}
	
	private void okButtonTouched () {
		if (messageReceiver != null) {
			messageReceiver.SendMessage("tutorialTestPopupClosed");
		}
		
		Destroy (gameObject);
	}
}

/*
 * A popup that explains a bomb tile. It chooses a description sprite from the tile's type, sizes
 * it to its pixel size and appears at the tile's local position. The base popup handles the OK
 * button.
 */
using UnityEngine;

public class TutorialTipPopup : PopupSmallAppear {
	
	public UISprite descSprite;
	
	public void animationStartFromTile (Tile _t, GameObject _messageReceiver) {
				
		messageReceiver = _messageReceiver;
		
		string spriteName = string.Empty;
		
		// Any type other than the three bombs leaves the sprite name empty.
		switch (_t.getTileType()) {
		case ETileType.Bomb_M4:
			spriteName = "tutorial_m4";
			break;
			
		case ETileType.Bomb_M5:
			spriteName = "tutorial_m5";
			break;
			
		case ETileType.Bomb_M6:
			spriteName = "tutorial_m6";
			break;
		}
		
		descSprite.spriteName = spriteName;
		descSprite.MakePixelPerfect();
		
		appear(_t.transform.localPosition);
	}
	
	protected override void okButtonClicked () {
		base.okButtonClicked();
	}
}

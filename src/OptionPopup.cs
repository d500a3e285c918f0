/*
 * An options popup with three toggle buttons for music, sound effects and push notifications. Each
 * button flips its switch in OptionManager, which saves the change, and then redraws all three
 * icons from the stored state. There is also a credit button and a close button.
 */
using UnityEngine;

public class OptionPopup : PopupNormalBig {
	public UISprite bgmIconSprite, sfxIconSprite, pushIconSprite;
	public GameObject creditObject;
	
	public GameObject facebookOjbect;

	protected override void initPopup() {
		base.initPopup();
		
		resetBanSprites();
	}

	/// <summary>
	/// Reads the three switches again and picks each icon's sprite. Any switch that is off shows
	/// the shared off sprite.
	/// </summary>
	private void resetBanSprites() {
		bool isSfxOn = OptionManager.sharedManager.sfx;
		bool isBgmOn = OptionManager.sharedManager.bgm;
		bool isPushOn = OptionManager.sharedManager.push;

		string offSpriteName = "option_icon_6";
		string newOnOffStateBgm = isBgmOn ? "bgm_on" : offSpriteName;
		bgmIconSprite.spriteName = newOnOffStateBgm;

		string newOnOffStateSfx = isSfxOn ? "sfx_on" : offSpriteName;
		sfxIconSprite.spriteName = newOnOffStateSfx;

		string newOnOffStatePush = isPushOn ? "option_icon_4" : offSpriteName;
		pushIconSprite.spriteName = newOnOffStatePush;
	}

	/// <summary>
	/// The new value comes from OptionManager, not from the icon, so the UI cannot drift from the
	/// saved state.
	/// </summary>
	public void sfxButtonClicked() {
		OptionManager.sharedManager.sfx = !OptionManager.sharedManager.sfx;
		resetBanSprites();
	}
	public void bgmButtonClicked() {
		OptionManager.sharedManager.bgm = !OptionManager.sharedManager.bgm;
		resetBanSprites();
	}
	public void pushButtonClicked() {
		OptionManager.sharedManager.push = !OptionManager.sharedManager.push;
		resetBanSprites();
	}
	
	/// <summary>
	/// Hides the credit object.
	/// </summary>
	public void creditButtonClicked() {
		bool before = false;
		creditObject.SetActive(before);
	}

	public void closeButtonClicked() {
		moveOut(true);
	}
}

/*
 * Popup asking the player to review the game. Every button closes it the same way: it stops future
 * review prompts, records the current game version in the confirm cache, tells the map's
 * MapPlateDraggable if one exists, and moves the popup out. Each show and each choice is logged as
 * a review app event.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReviewPopup : PopupNormalBig
{
	/// <summary>
	/// Logs status show every time the popup initializes.
	/// </summary>
	protected override void initPopup()
	{
		base.initPopup();
		MapSceneSound.Play.playSound(EMapSceneSound.PopupAppear);
		
		Dictionary<string,object> data = new Dictionary<string, object>();
		data.Add("status","show");
		Facebook.Unity.FB.LogAppEvent ("review", 1, data);
	}
	
	/// <summary>
	/// The ok and no buttons both log status later.
	/// </summary>
	private void okButtonClicked(){
		UserDataManager.Instance.setNotShowReview();
		UserDataManager.Instance.addConfirmReviewPopupCache(GameDataManager.GAME_VERSION);
		MapPlateDraggable mapDrag = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
		if(mapDrag != null){
			mapDrag.reviewPopupClosed();
		}
		
		moveOut(true);
		
		Dictionary<string,object> data = new Dictionary<string, object>();
		data.Add("status","later");
		Facebook.Unity.FB.LogAppEvent ("review", 1, data);
	}
	
	private void noButtonClicked(){
		UserDataManager.Instance.setNotShowReview();
		UserDataManager.Instance.addConfirmReviewPopupCache(GameDataManager.GAME_VERSION);
		MapPlateDraggable mapDrag = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
		if(mapDrag != null){
			mapDrag.reviewPopupClosed();
		}
		
		moveOut(true);
		Dictionary<string,object> data = new Dictionary<string, object>();
		data.Add("status","later");
		Facebook.Unity.FB.LogAppEvent ("review", 1, data);
	}
	
	private void goReviewButtonClicked(){
		Dictionary<string,object> data = new Dictionary<string, object>();
		data.Add("status","yes");
		Facebook.Unity.FB.LogAppEvent ("review", 1, data);
		
		UserDataManager.Instance.setNotShowReview();
		UserDataManager.Instance.addConfirmReviewPopupCache(GameDataManager.GAME_VERSION);
		
		// Opens the store page for the current Android build flag. With neither flag set, no page
		// opens, but the popup still closes.
		if( Utility.ANDROID_GOOGLE_PLAY  ){
			Application.OpenURL("market://details?id=com.pribezo.snowwhite");
		}else if(Utility.ANDROID_AMAZON){
			Application.OpenURL("amzn://apps/android?p=com.renlavio.marble");	
		}
		
		MapPlateDraggable mapDrag = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
		if(mapDrag != null){
			mapDrag.reviewPopupClosed();
		}
		moveOut(true);
	}
}

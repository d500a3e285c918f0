/*
 * Runs a two-stage popup that first offers a rewarded video and then, once the video finishes,
 * lets the user claim the reward. setAdRewardData fills the first-stage view. showAdButtonClicked
 * either starts the video or, after the finish notification has set bShownAd, grants coins, hearts
 * or an item and records the reward in the ad history. A cancel notification restores the
 * first-stage view. On destruction the popup unsubscribes both handlers and, if bShownAd was set,
 * posts a reward-received notification.
 */
using UnityEngine;
using System;

public class AdPopup : PopupNormalBig {
	public UISprite spriteImage;
	public UILabel labelAvailableCount;
	public UILabel labelMessage;
	public UILabel labelReward;
	public UISprite spriteReward;
	public UILabel labelButton;
	public UISprite spriteButtonBg;
	
	/// <summary>
	/// Set only in OnADVideoFinished; it switches the main button from playing the video to
	/// claiming the reward.
	/// </summary>
	private bool bShownAd = false;
	
	private AdRewardData adRewardData = null;
	
	public GameAlertPopup alertPopupSample;
	
	protected override void initPopup()
	{
		base.initPopup();
		
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnADVideoFinished, Message.ADVideoFinished);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnADVideoCanceled, Message.ADVideoCanceled);

		// On Google Play builds this checks storage write permission and requests it if missing;
		// both callbacks only log the outcome.
		if (Utility.ANDROID_GOOGLE_PLAY == true)
		{
			if (RenlavioAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE) == false)
			{
				RenlavioAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE
	                                                         , ()=>{
						Debug.Log ("WRITE_EXTERNAL_STORAGE is permitted NOW!!");						
					}, ()=>{
						Debug.Log ("WRITE_EXTERNAL_STORAGE id NOT permitted...");} );
			}
			else
			{
				Debug.Log ("WRITE_EXTERNAL_STORAGE permission granted");
			}
		}
	}
	
	void OnDestroy()
	{
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnADVideoFinished);
		}
		
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnADVideoCanceled);
		}
		
		// Posted only if OnADVideoFinished reached its end for this popup.
		if (bShownAd == true)
		{
			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ADRewardReceived);
		}
	}
	
	public void setAdRewardData(AdRewardData rewardData)
	{
		// With null data the popup keeps its prefab defaults and adRewardData stays null.
		if (rewardData == null)
			return ;
		
		adRewardData = rewardData;
		
		spriteImage.spriteName = "ad_1";
		labelButton.text = Localization.Get("watch_video");
		
		labelMessage.text = Localization.Get("ad_desc_1");
		
		if (adRewardData.type == EAdRewardType.Money)
		{
			spriteReward.spriteName = "coin_ui";
			labelReward.text = "X " + adRewardData.rewardValue;
			
			labelAvailableCount.gameObject.SetActive(false);
			
			// With the count label hidden, the message moves down 20 units; the offset is added on
			// every call, so two calls move it 40.
			labelMessage.transform.localPosition += new Vector3(0, -20, 0);
		}
		else if (adRewardData.type == EAdRewardType.Heart)
		{
			spriteReward.spriteName = "lives_ui";
			labelReward.text = "X " + adRewardData.rewardValue;
			
			
			// A negative count hides the count label, e.g. -1; a count of 3 shows the localized
			// prefix followed by " : 3".
			int availableCount = SceneSingleton<ADManager>.Instance.getAvailableCount(adRewardData.index);
			
			if (availableCount < 0)
			{
				labelAvailableCount.gameObject.SetActive(false);
				
				labelMessage.transform.localPosition += new Vector3(0, -20, 0);
			}
			else
			{
				labelAvailableCount.gameObject.SetActive(true);
				
				labelAvailableCount.text = Localization.Get("ad_available_count") +  " : " + availableCount;
			}
		}
	}
	
	public void showAdButtonClicked()
	{
		if (bShownAd == false)
		{
			if (SceneSingleton<ADManager>.Instance.IsVideoAdAvailable(adRewardData.type))
			{
				SceneSingleton<ADManager>.Instance.ShowVideoAd(adRewardData.type);
			}
			else
			{
				ShowNoAdPopup();
				
				
				// Closes this popup after the no-ad alert has been spawned.
				moveOut(true);
			}
		}
		else
		{
			if (adRewardData.type == EAdRewardType.Invalid)
				return ;
			
			if (adRewardData.type == EAdRewardType.Money)
			{
				if (adRewardData.rewardValue > 0)
				{
					SoundManager.playCoinSound();
					
					// Converts the button's world position into MoneyAniManager's local space so
					// the coin animation starts at the button.
					Vector3 startPos = MoneyAniManager.instance.transform.InverseTransformPoint(labelButton.transform.position) ;
					MoneyAniManager.instance.addCoinWithAnimation(startPos, adRewardData.rewardValue, false);
				}
			}
			else if (adRewardData.type == EAdRewardType.Heart)
			{
				if (adRewardData.rewardValue > 0)
				{
					SoundManager.playCoinSound();
					
					UserDataManager.Instance.addHeart(adRewardData.rewardValue);
				}
			}
			else
			{
				// For any other non-Invalid type, rewardValue is cast to an item type and that
				// item is passed to buyItem.
				UserDataManager.Instance.buyItem((EItemType)adRewardData.rewardValue, true);
				
			}

			// Every type that gets past the Invalid check is recorded by its reward index before
			// the popup closes.
			SceneSingleton<ADManager>.Instance.addAdRewardHistroy(adRewardData.index);
			
			moveOut(true);
		}
	}
	
	public void closeButtonClicked()
	{
		moveOut(true);
	}
	
	public void setMessage(string message)
	{
		
	}
	
	protected void OnADVideoFinished(Notification notification)
	{
		// When the ad manager's current type is Item_BeforeGame, the popup ignores the finish and
		// stays in its first stage.
		if (SceneSingleton<ADManager>.Instance.currentAdRewardType == EAdRewardType.Item_BeforeGame)
			return ;
		

		if (adRewardData.type == EAdRewardType.Money)
		{
			spriteImage.spriteName = "ad_2";
		}
		else if (adRewardData.type == EAdRewardType.Heart)
		{
			spriteImage.spriteName = "ad_3";
		}
		
		labelMessage.text = Localization.Get("ad_desc_2");
		string str = labelMessage.text;
		if (!string.IsNullOrEmpty(str))
		{
			// A slash in the localized text becomes a line break, so "A/B" shows on two lines.
			str = str.Replace("/", "\n");
			labelMessage.text = str;
		}
		
		labelButton.text = Localization.Get("accept_reward");
		
		spriteButtonBg.spriteName = "green_btn";
		
		bShownAd = true;
	}
	
	protected void OnADVideoCanceled(Notification notification)
	{
		spriteImage.spriteName = "ad_1";
		spriteButtonBg.spriteName = "red_btn";
		
		labelButton.text = Localization.Get("watch_video");
		
		labelMessage.text = Localization.Get("ad_desc_1");
		string str = labelMessage.text;
		if (!string.IsNullOrEmpty(str))
		{
			str = str.Replace("/", "\n");
			labelMessage.text = str;
		}
	}

	private void ShowNoAdPopup()
	{
		if (alertPopupSample == null)
		{
			return ;
		}
		
		GameObject popupObject = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, alertPopupSample.gameObject);
		GameAlertPopup popup = popupObject.GetComponent<GameAlertPopup>();
		
		if (popup != null)
		{
			popup.setTitle(Localization.Get("ad_title"));
			popup.setMessage(Localization.Get("no_ad"));
		}
	}

}

/*
 * Runs a popup that recommends one item, shows its price and a free-use countdown, and buys it on
 * a two-press OK. For store items, setItemData asks IAPHelper for prices with this object as
 * listener, so the request and purchase callbacks arrive later. okButtonClicked buys through a
 * server callback in the canvas build, through UserDataManager otherwise, or through the store,
 * and opens a gem popup when the purchase can't go ahead. A finished rewarded video grants the
 * item free, and the popup hides by moving off-screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;

public class ItemRecommandComponent : MonoBehaviour, IIAPHelperListener {

	public UILabel nameLabel;
	public UILabel descLabel;
	public UILabel priceLabel;
	public LoadingObject loadingObject;

	//okbutton was clicked
	public GameObject messageReceiver;

	GemBuyPopup gemPopup;

	public UISprite itemSprite;
	private ItemMetaData itemData;

	/// <summary>
	/// hidePosition sits 1500 units above the start position; visible is true only while the
	/// transform is back at originPosition.
	/// </summary>
	Vector3 originPosition, hidePosition;
	private float timer;

	/// <summary>
	/// Seconds until the item turns free, counted from when setItemData ran. -1 means no countdown,
	/// so Update neither advances timer nor rewrites the description.
	/// </summary>
	private float itemWillActivateTime;

	/// <summary>
	/// The first OK press only turns the price label into the buy prompt and sets this flag; the
	/// next press makes the purchase.
	/// </summary>
	bool willBuy;

	/// <summary>
	/// Set only for store items. OnDestroy cancels its listener so that callbacks stop reaching
	/// this component once it is gone.
	/// </summary>
	IAPHelper helper = null;

	public GameObject adButtonObject;
	public AdButton adButton;

	void Awake()
	{
		originPosition = gameObject.transform.localPosition;
		hidePosition = originPosition + new Vector3(0, 1500, 0);

		visible = false;

		itemWillActivateTime = -1;

		// Observers are removed in OnDestroy. ADVideoFinished arrives for every ad, so its handler
		// filters by reward type.
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnADVideoFinished, Message.ADVideoFinished);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnADVideoCanceled, Message.ADVideoCanceled);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnADAvailableStautsChanged, Message.ADAvailableStautsChanged);
	}

	/* GETTER & SETTER */

	public bool visible
	{
		get
		{
			if(gameObject.transform.localPosition == originPosition)
			{
				return true;
			}
			return false;
		}
		set
		{
			gameObject.transform.localPosition = (value == false ? hidePosition : originPosition);
		}
	}

	/// <summary>
	/// An alpha of 0 on itemSprite is what okButtonClicked checks to treat OK as a plain close when
	/// there is nothing to recommend.
	/// </summary>
	public void setEmptyItem()
	{
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
		//no more willl activate, show string data
		itemWillActivateTime = -1;
		//
		priceLabel.text = Localization.Get("okay");
		nameLabel.text = Localization.Get("oops");
		descLabel.text = Utility.lineChangeConvertedString(Localization.Get("unlock_more"));
		itemSprite.alpha = 0;
	}

	//init with given image, name, desc
	public void setItemData(ItemMetaData _data)
	{
		// Clears the confirm step and the countdown clock for each new item.
		willBuy = false;

		timer = 0;
		itemData = _data;

		string priceString = string.Empty;
		// Store prices come later: the label stays hidden behind the loading object until
		// requestComplete or requestFailed shows it.
		if(_data.IAPItem)
		{
			helper = IAPHelper.GetHelper;
			priceString = "Loading...";
			helper.request(itemData.inAppPurchaseSKUID, this);

			loadingObject.gameObject.SetActive(true);
			priceLabel.gameObject.SetActive(false);
		}else{
			loadingObject.gameObject.SetActive(false);
			priceLabel.gameObject.SetActive(true);
			priceString = _data.price.ToString();
		}
		if(_data.itemActivateTime <= 0){
			descLabel.text = Utility.lineChangeConvertedString(
				Localization.Get(_data.description));
			itemWillActivateTime = -1;
		}else{
			// The activate time is scaled by 60 and the elapsed value is subtracted, so 30 and 600
			// give 1800 - 600 = 1200 seconds left. Elapsed 0, or anything above the full span,
			// gives 0, so the item is free at once.
			int itemTime = UserDataManager.Instance.itemTimeAfterLastFreeUse(_data.itemType);
			if(itemTime == 0){
				itemWillActivateTime = 0;
			}else{
				itemWillActivateTime = _data.itemActivateTime * 60 - itemTime;
			}
			if(itemWillActivateTime < 0){
				itemWillActivateTime = 0;
			}
		}
		// timer is 0 here, so the label reads FREE only when itemWillActivateTime truncates to 0
		// or below. Items without an activate time never do.
		priceLabel.text = isFreeItem ?
			"FREE!" : priceString;


		string name = Localization.Get(_data.name);
		nameLabel.text = name;
		descLabel.text = Utility.lineChangeConvertedString(
			Localization.Get(_data.description));

		itemImageSrc = ItemButton.itemIconSrc(_data.itemType);

		int stageIndex = GameManager.mapData.GetIndex() + 1;
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("stage", stageIndex.ToString());
		eventParams.Add("status", "open");
		eventParams.Add("version", GameDataManager.GAME_VERSION);
		
		FB.LogAppEvent("item_recommend", 1.0f, eventParams);


		showAdButtonifPossible();

		SceneSingleton<ADManager>.Instance.AudienceNetworkInterstitialAdLoadAd(EAdRewardType.Item_BeforeGame);
	}

	void OnDestroy()
	{
		if(helper != null) helper.cancelListener();

		SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnADVideoFinished);
		SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnADVideoCanceled);
		SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnADAvailableStautsChanged);
	}

	/// <summary>
	/// Only the entry whose sku equals this item's SKU updates the label. With no match, or with an
	/// empty or null list, the loading object stays shown.
	/// </summary>
	public void requestComplete(List<IAPItem> _itemList)
	{
		if(_itemList != null && _itemList.Count >= 1){
			foreach(IAPItem item in _itemList)
			{
				if(item.sku.Equals(itemData.inAppPurchaseSKUID))
				{
					loadingObject.gameObject.SetActive(false);
					priceLabel.gameObject.SetActive(true);
					priceLabel.text = item.price;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Shows RELOAD. willBuy is left as it was, so the next OK press either prompts again or
	/// retries the store request.
	/// </summary>
	public void requestFailed()
	{
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
		priceLabel.text = "RELOAD";
	}

	/// <summary>
	/// In the canvas build the item is not granted here; otherwise it is added locally as a paid
	/// item. Either way the popup hides and messageReceiver gets the close message.
	/// </summary>
	public void purchaseComplete(string _sku)
	{
		SoundManager.playCoinSound();
		visible = false;
		if(Utility.IS_CANVAS_VERSION)
		{
			//nothing to do
		}else{
			UserDataManager.Instance.buyItem(itemData.itemType, false);
		}
		if(messageReceiver != null)
		{
			messageReceiver.SendMessage("RecommandComponentOkButtonClicked");
		}
		AGAchievementManager.sharedManager.addValue(EAchievementType.BuyInAppItem,1);
		
		int stageIndex = GameManager.mapData.GetIndex() + 1;
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("stage", stageIndex.ToString());
		eventParams.Add("status", "buy");
		eventParams.Add("version", GameDataManager.GAME_VERSION);
		
		FB.LogAppEvent("item_recommend", 1.0f, eventParams);

	}

	/// <summary>
	/// willBuy resets, so after RELOAD the next OK press shows the buy prompt again before
	/// purchasing.
	/// </summary>
	public void purchaseFailed()
	{
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
		willBuy = false;
		priceLabel.text = "RELOAD";
	}

	public string itemImageSrc
	{
		// null keeps the current sprite and alpha, so after setEmptyItem the image only reappears
		// with a non-null icon name.
		set
		{
			if(value != null)
			{
				itemSprite.alpha = 1.0f;
				itemSprite.spriteName = value;
			}
		}
		
	}

	/// <summary>
	/// Free items show only the description; otherwise a clock follows on a new line. restSecond
	/// 3725 gives hour 1, then 125 left, minute 2 and second 5, so "1:2:05 left."; under an hour
	/// the hour part is dropped.
	/// </summary>
	private string descLabelTextTimer
	{
		get{
			string descText = string.Empty;
			if(isFreeItem){
				descText = Utility.lineChangeConvertedString(Localization.Get(itemData.description));
			}else{
				descText = Utility.lineChangeConvertedString(Localization.Get(itemData.description)) + "\n";
				int leftSec = restSecond;
				int hour = leftSec / 3600;
				leftSec -= hour * 3600;
				int minute = leftSec / 60;
				leftSec -= minute * 60;
				int second = leftSec;
				if(hour > 0){
					descText += hour.ToString() + ":";
				}
				descText += minute.ToString() +  ":" + second.ToString("D2") + " left.";
			}
			return descText;
		}
	}

	void Update()
	{
		if(itemWillActivateTime >= 0)
		{
			timer += Time.deltaTime;
			descLabel.text = descLabelTextTimer;
		}
	}

	private int restSecond
	{
		get{
			// The cast truncates toward zero, so 0.9 seconds left already reads as 0 and counts as
			// free.
			return (int)(itemWillActivateTime -  timer);
		}
	}

	/// <summary>
	/// Free only for items with a positive activate time whose countdown has reached 0 or below.
	/// Items without a countdown are never free here.
	/// </summary>
	private bool isFreeItem
	{
		get
		{
			if(itemData == null){
				return false;
			}
			if(itemData.itemActivateTime <= 0){//만료시간이 없는 아이템 (리펜딩 박스))
				return false;
			}
			if(restSecond > 0){
				return false;
			}
			return true;//무료 아이템이다
		}
	}

	void okButtonClicked()
	{
		//item이 없는 경우, okbutton은 그냥 창을 닫는 역할을 한다
		if(itemSprite.alpha == 0){
			cancelButtonClicked();
			return;
		}


		if(willBuy == false){//아이템 가격보여주다가 구매버튼을 누르면

			//mark we will buy item
			loadingObject.gameObject.SetActive(false);
			priceLabel.gameObject.SetActive(true);

			willBuy = true;
			priceLabel.text = Localization.Get("buy_item");

			return;
		}


		// Read once so that the money check, the server request and saveFreeUseTime all use the
		// same answer.
		bool isFree = isFreeItem;


		// Canvas build: the server decides the purchase, and the callback grants, logs and closes
		// only when onBuyItem reports success. A free item skips the money check.
		if(Utility.IS_CANVAS_VERSION){
			if(itemData.IAPItem){
				requestIAPItemBuyRequest();

			}else if(isFree || UserDataManager.Instance.canUseMoney(itemData.price)){

				LoadingPanel.Show();
				LoadingPanel.Status(Localization.Get("loading"));
				SceneSingleton<NetworkHandlerEx>.Instance.buyItem(itemData.itemKindType, 
				                                                  itemData.index,isFree,
				                                                  delegate(NetworkResult result) {


					LoadingPanel.Hide();

					if(NetworkHandlerCallback.onBuyItem(result)){
						UserDataManager.Instance.buyItemLog(Utility.FindItemType(itemData.index, itemData.itemKindType),
						                                    isFree, itemData.price);
						SoundManager.playCoinSound();
						visible = false;
						string text = Localization.Get("purchase_completed");
						BuyCompleteManager.instance.showPopup(text, gameObject);
						int stageIndex = GameManager.mapData.GetIndex() + 1;
						Dictionary<string, object> eventParams = new Dictionary<string, object>();
						eventParams.Add("stage", stageIndex.ToString());
						eventParams.Add("status", "buy");
						eventParams.Add("version", GameDataManager.GAME_VERSION);
						
						FB.LogAppEvent("item_recommend", 1.0f, eventParams);
					}

				});

			}else{
				showGemPopup();
			}

		}else{
			if(itemData.IAPItem){
				requestIAPItemBuyRequest();
			}else if(UserDataManager.Instance.buyItem(itemData.itemType, isFree)){
				SoundManager.playCoinSound();
				visible = false;
				
				if(itemData.itemActivateTime > 0){
					if(isFree){
						UserDataManager.Instance.saveFreeUseTime(itemData.itemType);
					}
				}
				
				string text = Localization.Get("purchase_completed");
				BuyCompleteManager.instance.showPopup(text, gameObject);
				

				int stageIndex = GameManager.mapData.GetIndex() + 1;
				Dictionary<string, object> eventParams = new Dictionary<string, object>();
				eventParams.Add("stage", stageIndex.ToString());
				eventParams.Add("status", "buy");
				eventParams.Add("version", GameDataManager.GAME_VERSION);
				
				FB.LogAppEvent("item_recommend", 1.0f, eventParams);

				// coin_use is logged only for paid items. place is beforeitem when itemType lies
				// strictly between BeforeGameIndexStart and BeforeGameIndexEnd, and ingameitem
				// otherwise.
				if(isFree == false){
					ItemMetaData iData = GameDataManager.Instance.getItemData(itemData.itemType);
					var parameters = new Dictionary<string, object>();
					if(itemData.itemType > EItemType.BeforeGameIndexStart && itemData.itemType < EItemType.BeforeGameIndexEnd){
						parameters.Add("place", "beforeitem");
					}else{
						parameters.Add("place", "ingameitem");
					}
					FB.LogAppEvent("coin_use", iData.price, parameters);
				}

			}else{
				showGemPopup();
			}
		}
	}

	private void buyCompleteManagerEnded()
	{
		//in callback, remove off recommand componnen.
		if(messageReceiver != null)
		{
			messageReceiver.SendMessage("RecommandComponentOkButtonClicked");
		}
	}

	public void cancelButtonClicked()
	{
		visible = false;
	}

	/// <summary>
	/// Acts as a toggle: with no popup it creates one and logs coin_lack, otherwise it destroys the
	/// existing one. If MakeGemPopup returns null, nothing is logged.
	/// </summary>
	private void showGemPopup()
	{
		if(gemPopup == null)
		{
			gemPopup = GemBuyPopup.MakeGemPopup();
			if(gemPopup == null)
				return;
			
			gemPopup.eAdButtonPostion = EAdButtonPosition.TicketUnlock;

			EventLogManager.sharedManager.saveEvent(EEventType.GemPopupAppearAtItem, Utility.mapIDForLog(itemData.itemType).ToString());
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams.Add("type", "recommand_item_buy");
			FB.LogAppEvent("coin_lack", 1.0f, eventParams);

		}else{
			Destroy(gemPopup.gameObject);
			gemPopup = null;
		}
	}

	/// <summary>
	/// If the store data isn't loaded yet, prices are requested again instead of buying. willBuy
	/// stays true, so the OK press after requestComplete goes straight to purchase.
	/// </summary>
	private void requestIAPItemBuyRequest()
	{
		if(!helper.iapLoaded)
		{
			helper.request(itemData.inAppPurchaseSKUID, this);
			loadingObject.gameObject.SetActive(true);
			priceLabel.gameObject.SetActive(false);
		}else{
			helper.purchase(itemData.inAppPurchaseSKUID, this);
			loadingObject.gameObject.SetActive(true);
			priceLabel.gameObject.SetActive(false);
		}
		
	}

	/// <summary>
	/// The button is shown by default and hidden when ADManager is missing, when no before-game
	/// video is ready, or when the ad limit for the button's position is reached. It runs on each
	/// item set and on each availability change.
	/// </summary>
	private void showAdButtonifPossible()
	{
		//default : button exist
		if(adButtonObject != null)
		{
			adButtonObject.gameObject.SetActive(true);
		}
		
		if(SceneSingleton<ADManager>.Instance == null || SceneSingleton<ADManager>.Instance.IsVideoAdAvailable(EAdRewardType.Item_BeforeGame) == false)
		{
			Debug.Log("[ItemRecommandPopup] IsVideoAdAvailable is false");
			if(adButtonObject != null)
			{
				adButtonObject.gameObject.SetActive(false);
			}
			return;
		}
		
		if(adButton != null)
		{
			var adButtonPositionInt = (int)adButton.eAdButtonPosition;
			if(SceneSingleton<ADManager>.Instance.exceedLimitCount(adButtonPositionInt))
			{
				Debug.Log("[ItemRecommandPopup] exceed Limit count!");
				if(adButtonObject != null)
				{
					adButtonObject.gameObject.SetActive(false);
				}
				return;
			}
		}
	}
	
	public void OnClickShowAd()
	{
		if (SceneSingleton<ADManager>.Instance.IsVideoAdAvailable(EAdRewardType.Item_BeforeGame))
		{
			SceneSingleton<ADManager>.Instance.ShowVideoAd(EAdRewardType.Item_BeforeGame);
		}
	}
	
	protected void OnADVideoFinished(Notification notification)
	{
		// Other reward types are ignored. This one grants the item as free and closes the popup
		// the same way a store purchase does.
		if(SceneSingleton<ADManager>.Instance.currentAdRewardType != EAdRewardType.Item_BeforeGame)
		{
			return;
		}
		
		UserDataManager.Instance.buyItem(itemData.itemType, true);
		visible = false;
		if(messageReceiver != null)
		{
			messageReceiver.SendMessage("RecommandComponentOkButtonClicked");
		}
		AGAchievementManager.sharedManager.addValue(EAchievementType.BuyInAppItem,1);
		

		int stageIndex = GameManager.mapData.GetIndex() + 1;
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("stage", stageIndex.ToString());
		eventParams.Add("status", "ad");
		eventParams.Add("version", GameDataManager.GAME_VERSION);
		
		FB.LogAppEvent("item_recommend", 1.0f, eventParams);
	}
	
	protected void OnADVideoCanceled(Notification notification)
	{
	}
	
	protected void OnADAvailableStautsChanged(Notification notification)
	{
		Debug.Log("[ItemRecommandPopup] OnADAvailableStautsChanged");
		showAdButtonifPossible();
	}
}

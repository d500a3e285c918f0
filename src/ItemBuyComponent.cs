/*
 * A buy popup for one item. It is shown and hidden by moving it between its starting position and
 * a point 1500 units above. setItemData fills in the texts, fetches the in-app price, starts a
 * countdown for items on a free-use cooldown, and loads a tutorial animation prefab. Buying takes
 * two OK presses: the first arms willBuy, and the second buys through the in-app store, the server
 * (canvas build) or the local user data. After a successful buy, buyCompleteManagerEnded or
 * purchaseComplete sends "buyComponentOkButtonClicked" to messageReceiver, which is normally the
 * ItemButton that opened the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class ItemBuyComponent : MonoBehaviour, IIAPHelperListener
{
	public UILabel nameLabel;
	public UILabel descLabel;

	public UILabel priceLabel;


	public LoadingObject loadingObject;
	public UISprite spriteCoin;

	public GameObject messageReceiver;

	private GemBuyPopup gemPopup;

	public UISprite itemSprite;

	private ItemMetaData itemData;

	private Vector3 originPosition;
	private Vector3 hidePosition;

	//TIMER 
	float timer;
	float itemWillActivateTime;
	//TIMER

	private bool willBuy;

	private IAPHelper helper;

	public GameObject objectAnimationLayer;

	private Animator itemTutorialAnimator;

	public GameObject objectPlayButton;
	// Use this for initialization
	void Awake () {
		// Awake records the starting position before hiding the popup, because the visible
		// property compares against it.
		originPosition = gameObject.transform.localPosition;
		hidePosition = originPosition + new Vector3(0, 1500f, 0f);
		visible = false;
		itemWillActivateTime = -1f;
		itemTutorialAnimator = null;
		
	}

	/// <summary>
	/// Visibility is an exact position match, so any other position reads as hidden.
	/// </summary>
	public bool visible { get { 
			if (gameObject.transform.localPosition == originPosition) {
				return true;
			}
			else return false;
		} 
		set {
			Vector3 pos = (value) ? originPosition : hidePosition;
			gameObject.transform.localPosition = pos;
		}}

	/// <summary>
	/// Sets up the "oops" message. Zero alpha on the item sprite is what okButtonClicked later
	/// reads as an empty slot. Setting the activation time to -1 stops the Update countdown.
	/// </summary>
	public void setEmptyItem()
	{
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
		itemWillActivateTime = -1f;

		priceLabel.text = Localization.Get("okay");
		nameLabel.text = Localization.Get("oops");
		descLabel.text = Utility.lineChangeConvertedString (Localization.Get("unlock_more"));
		itemSprite.alpha = 0;
		
		if(itemTutorialAnimator != null && itemTutorialAnimator.gameObject.activeSelf) {
			Destroy(itemTutorialAnimator.gameObject);
		}
		
		this.objectPlayButton.SetActive(true);

	}

	public void setItemData(ItemMetaData _data)
	{
		willBuy = false;
		timer = 0;
		itemData = _data;

		string priceString = string.Empty;
		if(_data.IAPItem) {
			helper = IAPHelper.GetHelper;
			priceString = "Loading...";
			helper.request(itemData.inAppPurchaseSKUID, this);
			loadingObject.gameObject.SetActive(true);
			priceLabel.gameObject.SetActive(false);
			spriteCoin.gameObject.SetActive(false);
		} else {
			loadingObject.gameObject.SetActive(false);
			priceLabel.gameObject.SetActive(true);
			spriteCoin.gameObject.SetActive(true);
			priceString = _data.price.ToString();
		}

		// The activation time is in minutes. For example, with 30 minutes and 600 s since the last
		// free use, 1800 - 600 gives 1200 s left. A result of 0 means free now, and a negative
		// result is clamped to 0.
		if (_data.itemActivateTime <= 0) {
			descLabel.text = Utility.lineChangeConvertedString(Localization.Get(_data.description));
			itemWillActivateTime = -1;
		}
		else {
			int t = UserDataManager.Instance.itemTimeAfterLastFreeUse(_data.itemType);
			if( t == 0) {
				itemWillActivateTime = 0;
			}
			else {
				itemWillActivateTime = _data.itemActivateTime * 60 - t;
			}
			if(itemWillActivateTime <0) {
				itemWillActivateTime = 0;
			}
		}



		priceLabel.text = isFreeItem ? "FREE!" : priceString;
		string itemName = Localization.Get(_data.name);

		nameLabel.text = itemName;
		descLabel.text = Utility.lineChangeConvertedString (Localization.Get(_data.description));

		
		// 기존에 있던 애니메이션 제거
		if(itemTutorialAnimator != null && itemTutorialAnimator.gameObject.activeSelf) {
			Destroy(itemTutorialAnimator.gameObject);
		}
		
		this.objectPlayButton.SetActive(true);

		// 튜토리얼 애니메이션 추가
		string assetName;
		if(itemData.itemType == EItemType.BGame_M4) {
			assetName = "Prefab/Animation/M4";
		} else if (itemData.itemType == EItemType.BGame_M5 ||
		           itemData.itemType == EItemType.InGame_M5) {
			assetName = "Prefab/Animation/M5";
		} else if (itemData.itemType == EItemType.BGame_M6 ||
		           itemData.itemType == EItemType.InGame_M6) {
			assetName = "Prefab/Animation/M6";
		} else if (itemData.itemType == EItemType.BGame_RemoveOneColorPermanant) {
			assetName = "Prefab/Animation/Magicbrush";
		} else if (itemData.itemType == EItemType.BGame_AddMoveCount) {
			assetName = "Prefab/Animation/MovePlus";
		} else if (itemData.itemType == EItemType.BGame_RandomBomb) {
			assetName = "Prefab/Animation/Randombomb";
		} else if (itemData.itemType == EItemType.BGame_7Combo ||
		           itemData.itemType == EItemType.InGame_8Combo) {
			assetName = "Prefab/Animation/Combo9";
		} else if (itemData.itemType == EItemType.InGame_Shuffle) {
			assetName = "Prefab/Animation/Shuffle";
		} else if (itemData.itemType == EItemType.InGame_BombShuffle) {
			assetName = "Prefab/Animation/SuperShuffle";
		} else if (itemData.itemType == EItemType.InGame_RemoveOneArea) {
			assetName = "Prefab/Animation/Pickaxe";
		} else {
			// Types without a tutorial prefab stop here, so no new animator is created.
			return;
		}

		GameObject obj = Resources.Load(assetName) as GameObject;
		GameObject clone = NGUITools.AddChild(objectAnimationLayer, obj);
		itemTutorialAnimator = clone.GetComponent<Animator>();
		AnimationEvent animationEvent = clone.GetComponent<AnimationEvent>();
		// The play button comes back when the clone reports that its animation has finished.
		animationEvent.OnAnimationFinished = OnTutorialAnimationEnded;
	}
	void OnDestroy()
	{
		// Detaches from IAPHelper so that no store callback reaches a destroyed popup.
		if (helper != null) {
			helper.cancelListener();
		}
	}

	public void requestComplete (List<IAPItem> _itemList)
	{
		if (_itemList == null || _itemList.Count < 1) {
			return;
		}
		
		foreach (IAPItem item in _itemList) {
			if (item.sku.Equals (itemData.inAppPurchaseSKUID)) {
				loadingObject.gameObject.SetActive (false);
				priceLabel.gameObject.SetActive (true);
				priceLabel.text = item.price;
				break;
			}
		}
		
	}
	
	public void requestFailed ()
	{
		loadingObject.gameObject.SetActive (false);
		priceLabel.gameObject.SetActive (true);
		priceLabel.text = "RELOAD";
	}

	/// <summary>
	/// On the canvas build no local grant is made here. Otherwise the item is added as a paid
	/// purchase. The opener is told either way.
	/// </summary>
	public void purchaseComplete (string _sku)
	{
		SoundManager.playCoinSound();
		visible = false;

		if(Utility.IS_CANVAS_VERSION == true) {
			// nothing do.
		} else {
			UserDataManager.Instance.buyItem(itemData.itemType, false);
		}
		if (messageReceiver != null) {
			messageReceiver.SendMessage("buyComponentOkButtonClicked");
		}
		
		AGAchievementManager.sharedManager.addValue(EAchievementType.BuyInAppItem, 1);
	}

	public void purchaseFailed ()
	{
		loadingObject.gameObject.SetActive (false);
		priceLabel.gameObject.SetActive (true);
		willBuy = false;
		priceLabel.text = "RELOAD";
	}

	public string itemImageSrc { 
		set {
			if (value == null) {
				return;
			}
			itemSprite.alpha = 1;
			itemSprite.spriteName = value;
		}
	}

	/// TIMER
	private string descLabelTextTimer {
		// With the cooldown over, only the description is shown. Otherwise a countdown follows it.
		// For example, 3725 s gives hour 1 and 125 s left, which is 2 min and 5 s, so the text is
		// "1:2:05 left."; 125 s alone gives "2:05 left.".
		get {
			string text = string.Empty;
			if (isFreeItem == true) {
				text = Utility.lineChangeConvertedString(Localization.Get(this.itemData.description));
			} else {
				text = Utility.lineChangeConvertedString(Localization.Get(this.itemData.description)) + "\n";
				int second = restSecond;
				int hour = second / 3600;
				second -= hour * 3600;
				int min = second / 60;
				second -= min * 60;
			
				if (hour > 0) {
					text += hour.ToString() + ":";
				}
			
				text += min.ToString() + ":" + second.ToString("D2") + " left.";
			}
			return text;
		}
	}

	void Update()
	{
		// Items with no cooldown keep the activation time at -1, so the timer text is not updated
		// for them.
		if (itemWillActivateTime < 0)
			return;

		timer += Time.deltaTime;

		descLabel.text = descLabelTextTimer;
	}

	int restSecond {
		get {
			// Casting to int truncates, so 0.9 s left counts as 0, and the item reads as free.
			return (int) (itemWillActivateTime - timer);
		}
	}

	/// <summary>
	/// An item is free only when it has a cooldown set up and the countdown has reached zero or
	/// below.
	/// </summary>
	private bool isFreeItem {
		get {
			if (itemData == null) {
				return false;
			}
			if (itemData.itemActivateTime <= 0) {
				return false;
			}
			
			if (restSecond > 0) {
				return false;
			}
			
			return true;
		}
	}

	///// TIMER

	private void okButtonClicked()
	{
		// Zero alpha marks the empty-slot popup, where OK simply closes.
		if (itemSprite.alpha == 0) {
			cancelButtonClicked();
			return;
		}

		if (!willBuy) {
			loadingObject.gameObject.SetActive(false);
			priceLabel.gameObject.SetActive(true);
			willBuy = true;

			priceLabel.text = Localization.Get("buy_item");
			return;
		}

		// The free flag is captured before the async server call, so the callback logs the value
		// that was true at the moment of the press.
		bool isFree = isFreeItem;
		if(Utility.IS_CANVAS_VERSION == true) 
		{
			if(itemData.IAPItem) {
				requestIAPItemBuyRequest();
			} 
			else if( isFree || UserDataManager.Instance.canUseMoney(itemData.price)) {

				//send buy request
				LoadingPanel.Show();
				LoadingPanel.Status(Localization.Get ("loading"));

				SceneSingleton<NetworkHandlerEx>.Instance.buyItem(itemData.itemKindType, itemData.index, isFree, 
					(NetworkResult result)=>{
					LoadingPanel.Hide();
					if(NetworkHandlerCallback.onBuyItem(result)) {

						UserDataManager.Instance.buyItemLog(Utility.FindItemType(itemData.index, itemData.itemKindType),
						                                    isFree, itemData.price);

						SoundManager.playCoinSound();
						visible = false;

						string txt = Localization.Get("purchase_completed");
						BuyCompleteManager.instance.showPopup(txt, this.gameObject);
					}
				});
			}
			else {
				showGemPopup();
			}
		} 
		else 
		{
			if(itemData.IAPItem)
			{
				requestIAPItemBuyRequest();
			}
			else if(UserDataManager.Instance.buyItem(this.itemData.itemType, isFree))
			{
				SoundManager.playCoinSound();
				visible = false;
				
				// Saving the free-use time restarts the cooldown for the next free use.
				if (itemData.itemActivateTime > 0) {
					if(isFree) {
						UserDataManager.Instance.saveFreeUseTime(itemData.itemType);
					}
				}
				string txt = Localization.Get("purchase_completed");
				BuyCompleteManager.instance.showPopup(txt, this.gameObject);
				
				if(isFree==false) {
					ItemMetaData metaData = GameDataManager.Instance.getItemData(itemData.itemType);

					Dictionary<string, object> parameterDic = new Dictionary<string, object>();
					// The app event is tagged by enum range: types strictly between
					// BeforeGameIndexStart and BeforeGameIndexEnd count as pre-game items.
					if(itemData.itemType > EItemType.BeforeGameIndexStart && itemData.itemType < EItemType.BeforeGameIndexEnd) {
						parameterDic.Add("place", "beforeitem");
					} else {
						parameterDic.Add("place", "ingameitem");
					}
					FB.LogAppEvent("coin_use", (float)metaData.price, parameterDic);
				}
			}
			else {
				showGemPopup();
			}
		}
	}

	private void buyCompleteManagerEnded()
	{
		if (messageReceiver != null) {
			messageReceiver.SendMessage("buyComponentOkButtonClicked");
		}
	}



	public void cancelButtonClicked()
	{
		visible = false;
	}

	/// <summary>
	/// Toggles the gem popup: it is created and logged when absent, and destroyed when present. If
	/// creation returns null, nothing is logged.
	/// </summary>
	private void showGemPopup()
	{
		if(gemPopup == null) {
			gemPopup = GemBuyPopup.MakeGemPopup();
			
			if(gemPopup == null) return;

			gemPopup.eAdButtonPostion = EAdButtonPosition.TicketUnlock;

			EventLogManager.sharedManager.saveEvent(EEventType.GemPopupAppearAtItem, Utility.mapIDForLog(itemData.itemType).ToString(), 1);
			Dictionary<string, object> parameterDic = new Dictionary<string, object>();
			parameterDic.Add("type", "item_buy");
			FB.LogAppEvent("coin_lack", 1, parameterDic);
		}
		else {
			Destroy(gemPopup.gameObject);
			gemPopup = null;
		}
	}
	
	/// <summary>
	/// helper is set by setItemData for in-app items, and those are the only callers. If prices
	/// have not loaded yet, the SKU is requested again instead of purchased. Either way the loading
	/// indicator replaces the price.
	/// </summary>
	private void requestIAPItemBuyRequest()
	{
		if (!helper.iapLoaded) {
			helper.request(this.itemData.inAppPurchaseSKUID, this);
			loadingObject.gameObject.SetActive(true);
			priceLabel.gameObject.SetActive(false);
		} else {
			helper.purchase(this.itemData.inAppPurchaseSKUID, this);
			loadingObject.gameObject.SetActive(true);
			priceLabel.gameObject.SetActive(false);
		}
	}

	// 튜토리얼 애니메이션 플레이
	public void PlayTutorialAnimation() {
		// Hides the play button until OnTutorialAnimationEnded shows it again.
		if(itemTutorialAnimator != null) {			
			itemTutorialAnimator.Play("action");
			this.objectPlayButton.SetActive(false);
		}
	}

	public void OnTutorialAnimationEnded() {
		this.objectPlayButton.SetActive(true);
	}
}

/*
 * A Unity item-slot button that shows an item's icon, owned count, price and a check mark, and on
 * click either toggles the item for the next stage, uses it during play, or opens the attached
 * ItemBuyComponent. setItemType loads the item's metadata and redraws the slot; for in-app items
 * it asks IAPHelper for the store price, which later arrives through requestComplete or
 * requestFailed. Every grant path ends in buyComponentOkButtonClicked, which replays the count
 * animation and refreshes the count: the free-unlock calls, a RecommandItemSelected notification,
 * and ItemBuyComponent sending that method name by SendMessage. Set plateUIType before
 * setItemType, because resetItemBg and resetCountLabel read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemButton : MonoBehaviour, IIAPHelperListener
{
	private IAPHelper helper;
	#region public members
	public UISprite coverSprite;
	public UISprite plusSprite;
	public UISprite iconSprite;
	public UISprite iconBGSprite;
	public UISprite checkedSprite;
	public UISprite checkedBadgeSprite;
	public UILabel countLabel;
	/// <summary>
	/// The popup that OnClick shows or hides. It may be null, and then clicks on unowned items do
	/// nothing.
	/// </summary>
	public ItemBuyComponent buyComponent;

	#endregion

	#region myItemData
	public ItemMetaData itemData {
		get { return mItemData; }
	}
	private ItemMetaData mItemData;
	#endregion

	#region plate Type
	private EItemSideUIType mPlateUIType;

	/// <summary>
	/// Switches the background, cover and badge sprites between the stage popup style and the
	/// in-game style. A later setItemType or resetItemBg can overwrite the background again.
	/// </summary>
	public EItemSideUIType plateUIType {
		get {
			return mPlateUIType;
		}
		set {
			mPlateUIType = value;
			if (mPlateUIType == EItemSideUIType.StageItem) {
				iconBGSprite.spriteName = "popup_item_back_1";
				coverSprite.spriteName = "popup_item_cover";
				checkedBadgeSprite.spriteName = "popup_item_buy_check";
			} else {
				iconBGSprite.spriteName = "item_back_1";
				coverSprite.spriteName = "item_cover";
				checkedBadgeSprite.spriteName = "tem_buy_check";
			}
		}
	}
	#endregion

	#region message
	private GameObject mMessageReceiver;

	public GameObject messageReceiver {
		set { mMessageReceiver = value; }
	}
	#endregion

	#region stage normal or boss
	private string bossPrefix;
	private bool mIsBossStage;

	/// <summary>
	/// Stores "boss_" for boss stages and an empty string otherwise.
	/// </summary>
	public bool isBossStage {
		set {
			mIsBossStage = value;
			bossPrefix = mIsBossStage ? "boss_" : string.Empty;
		}
	}
	#endregion

	#region private members
	/// <summary>
	/// Cached owned count. OnClick branches on it, and it is refreshed only by resetCountLabel and
	/// giveOneWhenUnlocked.
	/// </summary>
	private int itemCount;
	public delegate void OnGotFreeItemWhenUnlocked(bool success);
	#endregion

	#region isChecked
	private bool mIsChecked;

	/// <summary>
	/// The check mark and badge are shown or hidden through alpha only, so their objects stay
	/// active either way.
	/// </summary>
	public bool IsChecked {
		get { return mIsChecked;}
		set { 

			mIsChecked = value;
			if (value == true) {
				checkedSprite.alpha = 1.0f;
				checkedBadgeSprite.alpha = 1.0f;
			}
			else{
				checkedSprite.alpha = 0.0f;
				checkedBadgeSprite.alpha = 0.0f;
			}
		}
	}
	#endregion

	public bool mIsUnlocked;

	/// <summary>
	/// Unlocking restores the icon to white. Locking tints it with disableColor and swaps in the
	/// locked background that matches the plate style. OnClick ignores every click while the slot
	/// is locked.
	/// </summary>
	public bool isUnlocked { 
		get {
			return mIsUnlocked;}
		set { 
			mIsUnlocked = value;
			if (mIsUnlocked) {
				iconSprite.color = Color.white;
				setIndex (index);
			} else {
				this.iconSprite.color = disableColor;
				if(this.mPlateUIType==EItemSideUIType.StageItem) {
					iconBGSprite.spriteName = "popup_item_locked";
				} else {
					iconBGSprite.spriteName = "item_locked";
				}
			}

	}}

	private int index;
	/// <summary>
	/// True between setEmptyItem and the next setItemType. OnClick uses it to open the "oops" popup
	/// instead of acting on an item.
	/// </summary>
	private bool isEmptyItem = false;
	public Color disableColor;
	public UISprite spriteCoin;
	public UILabel labelPrice;

	/// <summary>
	/// Hides the check mark at start and subscribes to recommended-item notifications. OnDestroy
	/// unsubscribes, and it checks the singleton for null first because the instance can be missing
	/// at teardown.
	/// </summary>
	void Awake()
	{
		IsChecked = false;
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnRecommandItemSelected, Message.RecommandItemSelected, null);
	}
	void OnDestroy()
	{
		if (SceneSingleton<NotificationCenter>.Instance != null) {
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnRecommandItemSelected);
		}
	}

	public void refreshButton()
	{
		this.setItemType(mItemData.itemType);
	}

	/// <summary>
	/// Maps an item type to its icon sprite name. Several types share one icon; for example,
	/// BGame_7Combo and InGame_8Combo both give "item_8combo". Unlisted types return null, and
	/// setItemType then keeps the current sprite.
	/// </summary>
	public static string itemIconSrc(EItemType _type) {
		string src = null;
		switch (_type) {
		case EItemType.BGame_M4:
		{
			src = "boss_me_bomb_4_0";
		} break;
		case EItemType.BGame_M5:
			case EItemType.InGame_M5:
		{
			src = "boss_me_bomb_5_0";
		} break;
		case EItemType.BGame_M6:
		case EItemType.InGame_M6:
		{
			src = "boss_me_bomb_6_0";
		} break;
		case EItemType.BGame_8Combo:
		case EItemType.BGame_7Combo:
		case EItemType.InGame_8Combo:
		{
			src = "item_8combo";
		} break;

		case EItemType.BGame_RandomBomb:
		{
			src = "item_magic_skill";
		} break;
		case EItemType.BGame_RemoveOneColorPermanant:
		{
			src = "item_magic_brush";
		} break;
		case EItemType.BGame_AddMoveCount:
		{
			src = "item_moves_3";
		} break;
		case EItemType.InGame_RemoveOneArea:
		{
			src = "item_pickaxe";
		} break;
		case EItemType.InGame_RemoveAreas:
		{
			src = "item_super_pickaxe";
		} break;
		case EItemType.InGame_Shuffle:
		{
			src = "item_tornado";
		} break;
		case EItemType.InGame_BombShuffle:
		{
			src = "item_super_tornado";
		} break;
		}
		return src;
	}

	public void setItemType(EItemType _type) 
	{
		// When the metadata lookup fails, the method logs and returns early, so the slot keeps its
		// earlier visuals and data.
		mItemData = GameDataManager.Instance.getItemData(_type);

		if (mItemData == null) {
			CGLog.Error("CANNOT FIND ITEM " + _type);
			return;
		}

		string itemIconSrc = ItemButton.itemIconSrc(_type);
		if (itemIconSrc != null) {
			this.iconSprite.spriteName = itemIconSrc;
		}

		resetCountLabel();
		resetItemBg(mItemData.IAPItem);
		string priceString = "";

		// For in-app items, "Loading." stays on the label until requestComplete writes the store
		// price, or requestFailed writes "RELOAD". The coin icon is hidden because the price is
		// not in coins.
		if(mItemData.IAPItem==true) {
			priceString = "Loading.";
			helper = IAPHelper.GetHelper;
			helper.request(mItemData.inAppPurchaseSKUID, this);
			labelPrice.gameObject.SetActive(true);
			spriteCoin.gameObject.SetActive(false);
		} else {
			labelPrice.gameObject.SetActive(true);
			spriteCoin.gameObject.SetActive(true);
			priceString = mItemData.price.ToString();
		}
		labelPrice.text = priceString;
		isEmptyItem = false;
	}

	public void setIndex(int _index) {
		index = _index;
	}

	/// <summary>
	/// Blanks the slot and marks it as unlocked. The unlock flag lets OnClick get past its lock
	/// check and reach the empty-item branch.
	/// </summary>
	public void setEmptyItem()
	{
		countLabel.text = string.Empty;
		plusSprite.alpha = 0;
		iconSprite.alpha = 0f;
		if (this.mPlateUIType == EItemSideUIType.StageItem) {
			iconBGSprite.spriteName = "popup_item_locked";
		} else {
			iconBGSprite.spriteName = "item_locked";
		}
		IsChecked = false;
		this.isEmptyItem = true;
		this.mIsUnlocked = true;
	}

	/// <summary>
	/// A positive count is shown as a number. Zero shows the plus sign instead and, on stage
	/// plates, clears the check. In-game plates are always unchecked here.
	/// </summary>
	private void resetCountLabel()
	{
		itemCount = UserDataManager.Instance.getItemCount(mItemData.itemType);
		CGLog.Normal("ITEMCOUNT: " + itemCount);
		if (itemCount > 0) {
			countLabel.text = itemCount.ToString();
			plusSprite.alpha = 0;
		} else {
			countLabel.text = string.Empty;
			plusSprite.alpha = 1.0f;
			if (this.plateUIType == EItemSideUIType.StageItem) {
				IsChecked = false;
			}
		}
		if (this.plateUIType == EItemSideUIType.GameItem) {
			IsChecked = false;
		}
	}

	/// <summary>
	/// The in-app background wins over the plate style.
	/// </summary>
	private void resetItemBg(bool isIAPItem)
	{
		if(isIAPItem) {
			iconBGSprite.spriteName = "popup_item_back_2";
		} else if (this.mPlateUIType == EItemSideUIType.StageItem) {
			iconBGSprite.spriteName = "popup_item_back_1";
		} else {
			iconBGSprite.spriteName = "item_back_1";
		}
	}

	/// <summary>
	/// Asks the server to grant the item for free. On success it logs the purchase, clears the
	/// check, and runs the refresh. For a stage plate, the cleared check is then toggled back on by
	/// OnClick, which marks the item Stocked. The callback gets the result either way.
	/// </summary>
	public void giveFreeItemWhenUnlockedWithServer(OnGotFreeItemWhenUnlocked del )
	{
		SceneSingleton<NetworkHandlerEx>.Instance.buyItem(itemData.itemKindType, itemData.index, true, 
			(NetworkResult result)=>{
			bool success = NetworkHandlerCallback.onBuyItem(result);
			if(success) {
				UserDataManager.Instance.buyItemLog(Utility.FindItemType(itemData.index, itemData.itemKindType),
				                                    true, itemData.price);
				
				IsChecked = false;
				buyComponentOkButtonClicked();
			}
			del(success);
		});

	}

	public void giveOneWhenUnlocked() {

		// The count is read before the local grant, so itemCount holds the pre-grant value until
		// the refresh that follows.
		itemCount = UserDataManager.Instance.getItemCount(mItemData.itemType);

		if (UserDataManager.Instance.buyItem(mItemData.itemType, true)) {
			IsChecked = false;
			buyComponentOkButtonClicked();
		}
		else
		{
			CGLog.Warning("CANNOT GIVE ONE");
		}

	}

	/// <summary>
	/// The refresh runs before OnClick so that itemCount is already above zero when OnClick toggles
	/// the check. The tween calls buttonAnimationEnded by its name as a string, and that call
	/// scales the button back from 1.3 to 1 after 0.15 s.
	/// </summary>
	private void buyComponentOkButtonClicked() {
		countLabelAnimation();
		resetCountLabel();
		if (this.plateUIType == EItemSideUIType.StageItem) {
			OnClick ();
		}

		TileManager tileMng = TileManager.Instance;
		if (tileMng != null) {
			tileMng.clickedButton = this;
		}
		TweenScale ts = TweenScale.Begin(this.gameObject,0.15f, new Vector3(1.3f, 1.3f, 1.0f));
		ts.method = UITweener.Method.EaseOut;
		ts.callWhenFinished = "buttonAnimationEnded";
		ts.eventReceiver = gameObject;

	}
	private void buttonAnimationEnded() {
		TweenScale ts = TweenScale.Begin(this.gameObject,0.15f, Vector3.one);
		ts.method = UITweener.Method.EaseOut;
	}
	private void countLabelAnimation() {
		TweenScale ts = TweenScale.Begin(this.countLabel.gameObject,0.15f, new Vector3(1.2f, 1.2f, 1.0f));
		ts.method = UITweener.Method.EaseOut;
		ts.callWhenFinished = "countLabelAniEnded";
		ts.eventReceiver = gameObject;
	}
	
	private void countLabelAniEnded() {
		TweenScale ts = TweenScale.Begin(this.countLabel.gameObject,0.15f, Vector3.one);
		ts.method = UITweener.Method.EaseIn;
	}

	/// <summary>
	/// The select sound plays even on locked slots. After the lock check, the branches run in
	/// order: empty slot, owned item (toggle on a stage plate, use in game), then the buy popup for
	/// an item with no stock.
	/// </summary>
	void OnClick () {
		SoundManager.playItemSelectSound();

		if(!mIsUnlocked) {
			return;
		}

		if (isEmptyItem && CanButtonClickedInGameScene) {
			if (buyComponent != null) {
				buyComponent.visible = !buyComponent.visible;
				if (buyComponent.visible) {
					buyComponent.gameObject.SetActive(true);
					buyComponent.setEmptyItem();
					buyComponent.messageReceiver = this.gameObject;
				}
			}
		}
		else if(itemCount > 0)
		{
			if(this.plateUIType == EItemSideUIType.StageItem)
			{
				IsChecked = !IsChecked;
				if(IsChecked)
				{
					GameManager.Instance.setItemTypeNStatus(mItemData.itemType, EItemStatus.Stocked);
				}
				else {
					GameManager.Instance.setItemTypeNStatus(mItemData.itemType, EItemStatus.NotThere);
				}
			}
			else if (CanButtonClickedInGameScene) {
				Debug.LogWarning("ItemButtonClicked!!!");
				// Using an item in game marks it Stocked, readies it, and takes one from the local
				// count. On the canvas build it also reports the use to the server, without
				// waiting for the reply before the label refresh.
				GameManager.Instance.setItemTypeNStatus(mItemData.itemType, EItemStatus.Stocked);
				GameManager.Instance.readyItem(mItemData.itemType);
				UserDataManager.Instance.useItem(mItemData.itemType);

				if(Utility.IS_CANVAS_VERSION == true) {
					SceneSingleton<NetworkHandlerEx>.Instance
						.useItem(EItemKindType.InGame, mItemData.index, 
					         (NetworkResult t)=>{
						NetworkHandlerCallback.onUseItem(t);
					});
				}
				resetCountLabel();
			}
		}
		else if (CanButtonClickedInGameScene && buyComponent != null) {
			buyComponent.visible = !buyComponent.visible;
			if (buyComponent.visible) {
				buyComponent.gameObject.SetActive(true);
				buyComponent.setItemData(mItemData);
				buyComponent.itemImageSrc = iconSprite.spriteName;
				buyComponent.messageReceiver = this.gameObject;
			}
		}
		
	}

	/// <summary>
	/// Plates other than in-game plates always allow clicks. In-game plates allow them only while
	/// the game status is Stopped and no ending has started.
	/// </summary>
	private bool CanButtonClickedInGameScene { 
		get { 
			if (this.plateUIType != EItemSideUIType.GameItem) {
				return true;
			}
			if (GameManager.Instance.gameStatus != EGameStatus.Stopped) {
				return false;
			}
			if (GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded) {
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Notifications that arrive before setItemType are ignored. The "item_type" value is unboxed
	/// as an int before the cast to EItemType.
	/// </summary>
	private void OnRecommandItemSelected(Notification notification)
	{
		if (mItemData == null) {
			return;
		}
		EItemType selectedItemType = (EItemType)(int) notification.userInfo ["item_type"];
		if (selectedItemType == mItemData.itemType) {
			buyComponentOkButtonClicked();
		}
	}
	
	/// <summary>
	/// An empty or null list leaves the "Loading." text. Only the entry whose SKU matches this
	/// item's SKU sets the price.
	/// </summary>
	public void requestComplete (List<IAPItem> _itemList)
	{
		if (_itemList == null || _itemList.Count < 1) {
			return;
		}
		
		foreach (IAPItem item in _itemList) {
			if (item.sku.Equals (itemData.inAppPurchaseSKUID)) {
				labelPrice.text = item.price;
				break;
			}
		}
	}

	public void requestFailed ()
	{
		if (labelPrice != null) {
			labelPrice.gameObject.SetActive (true);
			labelPrice.text = "RELOAD";
		}
	}
	
	public void purchaseComplete (string _sku)
	{
		
	}
	
	public void purchaseFailed ()
	{
		
	}
}

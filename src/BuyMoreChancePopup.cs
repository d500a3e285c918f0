using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Continue offer after a loss: more moves, time or countdown for an in-app purchase. It closes
/// bought or not, and GameScenePopupManager then continues or ends the game from isItemBought and
/// purchasedSkuKey.
/// </summary>
public class BuyMoreChancePopup : PopupNormalBig, IIAPHelperListener {
	public UILabel itemNameLabel;
	public UILabel itemValueLabel;
	public UILabel priceLabel;
	public GameObject bonusObject;
	public GameObject loadingObject;

	// losses already continued in this stage
	public int gameOverCount;

	public bool isItemBought;
	public string purchasedSkuKey;

	private ItemEtcData itemData;
	private ItemEtcData bonusItemData;
	private IAPHelper helper;
	private bool willBuy;

	protected override void initPopup() {
		base.initPopup();

		isItemBought = false;
		purchasedSkuKey = null;
		willBuy = false;

		helper = IAPHelper.GetHelper;
	}

	void OnDestroy() {
		if (helper != null) {
			helper.cancelListener();
		}
	}

	/// <summary>
	/// _bonusItem is offered on the first loss only (null after); when given, it is the one bought,
	/// as it adds the bonus tile.
	/// </summary>
	public void setEtcData(ItemEtcData _item, ItemEtcData _bonusItem) {
		itemData = _item;
		bonusItemData = _bonusItem;

		ItemEtcData offered = offeredItem;

		itemNameLabel.text = Localization.Get(offered.name);
		itemValueLabel.text = "+" + offered.itemValue.ToString();

		if (bonusObject != null) {
			bonusObject.SetActive(bonusItemData != null);
		}

		if (loadingObject != null) {
			loadingObject.SetActive(true);
		}

		if (helper != null) {
			helper.request(offered.inAppPurchaseSKUID, this);
		}
	}

	private ItemEtcData offeredItem {
		get {
			return (bonusItemData != null) ? bonusItemData : itemData;
		}
	}

	private void buyButtonClicked() {
		if (willBuy || helper == null || offeredItem == null) {
			return;
		}
		willBuy = true;

		if (loadingObject != null) {
			loadingObject.SetActive(true);
		}

		helper.purchase(offeredItem.inAppPurchaseSKUID, this);
	}

	private void closeButtonClicked() {
		moveOut(true);
	}

	public void requestComplete(List<IAPItem> _allItems) {
		if (loadingObject != null) {
			loadingObject.SetActive(false);
		}

		if (_allItems == null || offeredItem == null) {
			return;
		}

		foreach (IAPItem item in _allItems) {
			if (item.sku == offeredItem.inAppPurchaseSKUID) {
				priceLabel.text = item.price;
				break;
			}
		}
	}

	public void requestFailed() {
		if (loadingObject != null) {
			loadingObject.SetActive(false);
		}
	}

	public void purchaseComplete(string _sku) {
		if (loadingObject != null) {
			loadingObject.SetActive(false);
		}

		SoundManager.playCoinSound();

		isItemBought = true;
		purchasedSkuKey = _sku;
		willBuy = false;

		moveOut(true);
	}

	public void purchaseFailed() {
		if (loadingObject != null) {
			loadingObject.SetActive(false);
		}

		willBuy = false;
	}
}

/*
 * Shows one coin pack in the shop list and runs its purchase. setGemData stores the pack and shows
 * a loading spinner. setIapLoaded then shows the store price once the item with the matching SKU
 * arrives. A two-click buy flow starts the purchase through the shared IAP helper, with this
 * button as listener. On success it plays effects, logs analytics and sends popupBought to its
 * receiver; on failure it shows a RELOAD prompt.
 */
using System.Collections.Generic;
using UnityEngine;

public class GemButton : MonoBehaviour, IIAPHelperListener
{
	public UILabel priceLabel;
	public UILabel amountLabel;
	public LoadingObject loadingObject;
	public UISprite spriteHot ;
	public UISprite spriteGem;
	private ItemGemData gemData;
	/// <summary>
	/// Confirmation flag for the two-click purchase: false means the next buy click only asks for
	/// confirmation, and true means it starts the purchase.
	/// </summary>
	private bool willBeBuy;
	
	private IAPHelper helper;
#region SALE

	public UISprite spriteSale;
	public GameObject eventObject;
	public GameObject salePriceObject;
	public UILabel salePriceLabel;
	public UILabel saleRateLabel;
	
	public GameObject extraCoinObject;
	public UILabel extraCoinLabel;
#endregion
	
	/// <summary>
	/// Gets popupBought after a successful purchase, so it has to be set before purchaseComplete
	/// runs.
	/// </summary>
	private GameObject	mMessageReceiver;
	public GameObject messageReceiver{
		set { mMessageReceiver = value; }
	}
	
	private string skuKey;
	void Awake () {
		helper = IAPHelper.GetHelper;
	}

	/// <summary>
	/// Puts the button into its loading state until setIapLoaded delivers a matching price, and
	/// drops any pending confirmation.
	/// </summary>
	public void setGemData (ItemGemData _data)
	{
		willBeBuy = false;

		priceLabel.text = "Loading..";
		loadingObject.gameObject.SetActive(true);
		priceLabel.gameObject.SetActive(false);
		skuKey= _data.inAppPurchaseProductSKUID;
			
		gemData = _data;
		if(_data.hot){
			spriteHot.gameObject.SetActive(true);
		}else{
			spriteHot.gameObject.SetActive(false);
		}
	}
	void Start()
	{
		// setGemString runs 0.06 s later; if no gem data is set by then, the amount label stays
		// unchanged.
		Invoke("setGemString", 0.06f);
	}	

	void setGemString()
	{
		if(gemData != null)
		{
			amountLabel.gameObject.SetActive(true);
			amountLabel.text = gemData.coin.ToString() + " "+Localization.Get("coin");
		}
	}
	
	public void setIapInEditorLoaded(){
		priceLabel.text =  gemData.id.ToString()+" FREE";
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
	}
	
	public void setIapLoaded(IAPItem _item, int index)
	{
		// Items are matched by SKU alone; a mismatch is logged and leaves the button loading.
		if(skuKey != _item.sku)
		{
			Debug.Log("SKU IS NOT MATCHED. Stored:"+skuKey + " / Loaded:"+ _item.sku);
			return;
		}
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
		priceLabel.text =  _item.price;
	}
	
	public void requestComplete(List<IAPItem> _itemList)
	{
	}

	public void requestFailed(){}

	public void purchaseComplete(string _sku)
	{
		SoundManager.playCoinSound();
		
		if(Utility.ANDROID_AMAZON)
		{
			MoneyAniManager.instance.showCoinAnimation(Vector3.zero, gemData.coin);
		}
		else if(Utility.ANDROID_GOOGLE_PLAY)
		{
			MoneyAniManager.instance.showCoinAnimation(Vector3.zero, gemData.coin);
		}
		// The popup answers popupBought by closing itself.
		mMessageReceiver.SendMessage("popupBought");
		EventLogManager.sharedManager.saveEvent(EEventType.BuyCoin, gemData.coin.ToString(), GameDataManager.Instance.MaxReachedStageNumber.ToString());
		FlurryLogManager.sharedManager.logCoinBuyEvent(gemData.coin);
		
		AGAchievementManager.sharedManager.addValue(EAchievementType.BuyCoin,1);
		
		var eventValues = new Dictionary<string, object>{
				{"place","buy"},
		};
		
		Facebook.Unity.FB.LogAppEvent(
				"coin_get",
				(float)gemData.coin,
				eventValues
			);
	}
	
	public void purchaseFailed(){
		cancelButtonClicked();
	}
	
	/// <summary>
	/// The first click shows the localized buy prompt. The second sends the purchase request and
	/// shows the spinner until purchaseComplete or purchaseFailed arrives.
	/// </summary>
	void buyButtonClicked()
	{
		if(willBeBuy == false)
		{
			loadingObject.gameObject.SetActive(false);
			priceLabel.gameObject.SetActive(true);
			willBeBuy = true;
			priceLabel.text = Localization.Get("buy_item");
		}
		else
		{
			helper.purchase(skuKey, this);
			loadingObject.gameObject.SetActive(true);
			priceLabel.gameObject.SetActive(false);
		}
	}

	
	/// <summary>
	/// Shows RELOAD and clears the confirmation, so the next click starts the two-step flow again.
	/// </summary>
	void cancelButtonClicked()
	{
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
		willBeBuy = false;
		priceLabel.text = "RELOAD";
	}
}

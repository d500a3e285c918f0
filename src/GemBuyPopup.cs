/*
 * Shop popup that builds a vertical list of coin pack buttons from game data and asks the store
 * for their prices. loadIAP keeps skuList and gemButtonList in the same order, and requestComplete
 * uses that shared index to route each store item to its button. An ad button appears only when
 * its position is valid, the user's money is below a threshold, a money video ad is available and
 * the position's limit is not reached. The popup closes after a purchase, a popupClosed message or
 * an ad reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class GemBuyPopup : PopupNormalBig, IIAPHelperListener {
	
    public GemButton buttonSample = null;
    /// <summary>
    /// Parallel to gemButtonList: entry i is the SKU of button i, which requestComplete relies on.
    /// </summary>
    private List<string> skuList   = null;
    private List<GemButton> gemButtonList = null;
	
	private GameObject	mMessageReceiver;
	public GameObject messageReceiver{
		set { mMessageReceiver = value; }
	}
#region MODEL
	public GameObject adButtonObject;
	public UISprite bg;
	public UISprite popup_bg;
	public GameObject eventBannerObject;
	public GameObject titleObject;
	public GameObject closeObject;
	
	
	
	/// <summary>
	/// Invalid hides the ad button; any other value is passed to AdButton and used as the index for
	/// the ad limit check.
	/// </summary>
	public EAdButtonPosition eAdButtonPostion = EAdButtonPosition.Invalid;
#endregion
    
	public static GemBuyPopup MakeGemPopup() {
	    const string path = "Prefab/Common/GemBuyPopup";
		return PopupBase.MakePopupStatic<GemBuyPopup>(path);
	}
	
	protected override void initPopup()
	{
		base.initPopup();
	}	
	
	private void Start()
	{
		base.Start();
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnADRewardReceived, Message.ADRewardReceived, null);
		
		// The ad button's visibility is decided before loadIAP because makeGemButton reads its
		// activeSelf while laying out rows.
		showAdButtonifPossible();
		loadIAP();
	}
	
	/// <summary>
	/// The bg sprite always takes the opposite visibility of the ad button.
	/// </summary>
	private void showAdButtonifPossible()
	{
		if(adButtonObject == null)
		{
			return;
		}
		if(eAdButtonPostion == EAdButtonPosition.Invalid)
		{
			adButtonObject.gameObject.SetActive(false);	
			if(bg != null)
			{
				bg.gameObject.SetActive(true);
			}
			return;
		}
		
		var ad = adButtonObject.GetComponent<AdButton>();
		if(ad != null)
		{
			ad.eAdButtonPosition = eAdButtonPostion;
		}
		int position = (int)eAdButtonPostion;
		
		if(UserDataManager.Instance.money >= ADManager.SHOW_CONDITION_MAX_MONEY)
		{
			adButtonObject.gameObject.SetActive(false);	
			if(bg != null)
			{
				bg.gameObject.SetActive(true);
			}
			return;
		}
		else if(SceneSingleton<ADManager>.Instance.IsVideoAdAvailable(EAdRewardType.Money) == false)
		{
			adButtonObject.gameObject.SetActive(false);	
			if(bg != null)
			{
				bg.gameObject.SetActive(true);
			}
			return;
		}
		else if(SceneSingleton<ADManager>.Instance.exceedLimitCount( position ))
		{
			adButtonObject.gameObject.SetActive(false);
			if(bg != null)
			{
				bg.gameObject.SetActive(true);
			}
			return;
		}
		else
		{
			adButtonObject.gameObject.SetActive(true);
			if(bg != null)
			{
				bg.gameObject.SetActive(false);
			}
			return;
		}
	}
	
	private void loadIAP()
	{
		gemButtonList = new List<GemButton>();
		List<ItemGemData> dataList = GameDataManager.Instance.allGemData;
		int i =0;
		skuList = new List<string>();
		foreach(var d in dataList)
		{
			// A pack is listed only when its first_purchase value differs from the user's
			// coinPurchasedUser value.
			if( UserDataManager.Instance.coinPurchasedUser != d.first_purchase)
			{
				skuList.Add(d.inAppPurchaseProductSKUID);
				// i counts only listed packs, so button indices stay contiguous and match skuList
				// positions.
				makeGemButton(d, i++);
			}
		}
		string [] arrSkuList = skuList.ToArray();
		// Prices come back later through requestComplete on this popup.
		IAPHelper.GetHelper.request(arrSkuList, this);
	}

	
	/// <summary>
	/// Both layout branches give y = 90 - 70 * index at x = 3. For example, index 2 with the ad
	/// button shown is 160 - 3*70 = -50, and with it hidden is 90 - 2*70 = -50.
	/// </summary>
	private void makeGemButton(ItemGemData _data, int _index)
	{
		GameObject gemButtonObject = NGUITools.AddChild(popupObject, buttonSample.gameObject);
		GemButton gemButton = gemButtonObject.GetComponent<GemButton>();
		gemButton.setGemData( _data );
		gemButton.messageReceiver = gameObject;
		float initY = 160f;
		if(adButtonObject != null && adButtonObject.gameObject.activeSelf)
		{
			_index++;
		}
		else
		{
			initY -= 70f;
		}
		float initX = 3f;
		
		float cal_y = initY - (_index*70);
		gemButton.transform.localPosition = new Vector3(initX,cal_y,0) ;
		gemButtonList.Add(gemButton);
	}
    
	/// <summary>
	/// Each singleton is null-checked before the observer is removed and the helper's listener is
	/// cancelled.
	/// </summary>
	private void OnDestroy()
	{
		if(SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnADRewardReceived);
		}
		if(IAPHelper.GetHelper != null)
		{
			IAPHelper.GetHelper.cancelListener();
		}
	}
	
	/// <summary>
	/// Each returned item goes to the button at its SKU's position in skuList; unknown SKUs and a
	/// null list are ignored.
	/// </summary>
	public void requestComplete(List<IAPItem> _itemList)
	{
		if(_itemList == null)
		{
			return;
		}
		foreach(var item in _itemList)
		{
			string key = item.sku;
			int index = skuList.Contains(key)? skuList.IndexOf(key):-1 ;
			if(index >= 0)
			{
				gemButtonList[index].setIapLoaded(item, index);
			}
		}			
	}

	public void requestFailed(){}

	public void purchaseComplete(string _sku){}
	
	public void purchaseFailed(){}
	
	
	/// <summary>
	/// Sent by GemButton through SendMessage after a successful purchase.
	/// </summary>
	void popupBought()
	{
		moveOut(true);
	}

	void popupClosed()
	{
		moveOut(true);
	}
	
	protected void OnADRewardReceived(Notification notification)
	{
		moveOut(true);
	}
}

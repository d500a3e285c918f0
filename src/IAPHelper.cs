/*
 * Wraps the Google Play and Amazon store plugins behind one listener interface for loading
 * products and buying. Awake subscribes to the events of the store chosen by Utility's flags and
 * OnDestroy unsubscribes them. Each request or purchase sets the single listener, replacing any
 * earlier one. Loading ends in a handler that fills allItemList, one entry per SKU, and calls
 * requestComplete; on Google Play a successful purchase is first consumed and rewards are granted
 * only when consumption succeeds, while on Amazon rewards follow the purchase directly. Static
 * handlers reach the instance through GetHelper.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Callbacks for the current caller: loading ends in requestComplete or requestFailed, a purchase
/// in purchaseComplete or purchaseFailed.
/// </summary>
public interface IIAPHelperListener {
	void requestComplete( List<IAPItem> allItems);
	void requestFailed();
	void purchaseComplete(string _sku);
	void purchaseFailed();
}

/// <summary>
/// Product as kept in allItemList; price is the store's display text and priceValue its numeric
/// form where one was parsed.
/// </summary>
public class IAPItem
{
	public string description;
	public string price;
	public float priceValue;
	public string sku;
	public string title;
	public string currencyCode;

	public IAPItem()
	{
	}
	public IAPItem( string _description, string _price, string _sku, string _title, float _priceValue, string _currencyCode)
	{
		description = _description;
		price = _price;
		sku = _sku;
		title = _title;
		priceValue = _priceValue;
		currencyCode = _currencyCode;
	}
}

public class IAPHelper : UnityEngine.MonoBehaviour {
	public GameAlertPopup alertPopupSample;
	IIAPHelperListener mListener;
	public  IIAPHelperListener listener{set{mListener = value;}}
	/// <summary>
	/// Set false when a Google Play load starts and true when a store reports products loaded.
	/// </summary>
	bool mIAPLoaded;
	public bool iapLoaded{ get{return mIAPLoaded;}set{mIAPLoaded = value;}}
	public List<IAPItem> allItemList;

	static IAPHelper singleton;
	/// <summary>
	/// Lazily finds the scene's IAPHelper and caches it; logs an error and returns null if none
	/// exists.
	/// </summary>
	public static IAPHelper GetHelper{
		get{
			if(singleton == null){
				singleton = FindObjectOfType(typeof(IAPHelper)) as IAPHelper;
				if(singleton == null){
					CGLog.Error("CANNOT FIND IAPHELPER");
				}
			}
			return singleton;
		}
	}



	private string naver_payLoad = string.Empty;
	
	void Awake(){
		if(Utility.ANDROID_GOOGLE_PLAY)
		{
			AndroidInAppPurchaseManager.ActionProductPurchased 		+= OnAndroidInAppProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed 		+= OnAndroidInAppProductConsumed;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnAndroidInAppBillingConnected;
		}
		else if(Utility.ANDROID_AMAZON)
		{
			AmazonInAppPurchaseManager.ActionLoadStoreFinished += OnAmazonLoadStoreFinished;
			AmazonInAppPurchaseManager.ActionProductPurchased += OnAmazonInAppProductPurchased;
		}
		if(SceneSingleton<NotificationCenter>.Instance != null)
			SceneSingleton<NotificationCenter>.Instance.AddObserver(OnConfirmPurchaseInfoPopup, Message.AlertPopupClosed, null);
		allItemList = new List<IAPItem>();
	}

	public void request(string _skuKey, IIAPHelperListener _listener)
	{
		request (new string[]{_skuKey}, _listener);
	}
	/// <summary>
	/// Google Play: clears the store, registers each SKU and loads; Amazon: asks for product data.
	/// Results come back through the store events subscribed in Awake. With neither flag set
	/// nothing is requested and no callback follows.
	/// </summary>
	public void request(string[] _skuArray, IIAPHelperListener _listener)
	{
		mListener = _listener;

		if(Utility.ANDROID_GOOGLE_PLAY)
		{
			mIAPLoaded = false;
			SA_Singleton< AndroidInAppPurchaseManager >.instance.resetStore();
			for (int i = 0; i < _skuArray.Length; ++i)
			{
				SA_Singleton< AndroidInAppPurchaseManager >.instance.addProduct(_skuArray[i]);
			}
			SA_Singleton< AndroidInAppPurchaseManager >.instance.loadStore();
		}
		else if(Utility.ANDROID_AMAZON)
		{
			List<string> ProductIds = new List<string>();
			for (int i = 0; i < _skuArray.Length; ++i)
			{
				ProductIds.Add(_skuArray[i]);
			}

			SceneSingleton<AmazonInAppPurchaseManager>.Instance.GetProductData(ProductIds);
		}
	}

	public void purchase(string _skuKey, IIAPHelperListener _listener)
	{
		mListener = _listener;

		if(Utility.ANDROID_GOOGLE_PLAY)
		{
			SA_Singleton< AndroidInAppPurchaseManager >.instance.purchase(_skuKey);
		}
		else if(Utility.ANDROID_AMAZON)
		{
			SceneSingleton<AmazonInAppPurchaseManager>.Instance.Purchase(_skuKey);
		}
	}

	/// <summary>
	/// A successful Google Play purchase is only consumed here; rewards wait for the consume
	/// result.
	/// </summary>
	void OnAndroidInAppProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
	{
		SA_Singleton< AndroidInAppPurchaseManager >.instance.consume(purchase.SKU);
	}

	/// <summary>
	/// Grants a consumed Google Play purchase. Price and currency come from allItemList; an
	/// unlisted SKU logs a Facebook purchase of 0 with empty currency and skips saveIAPEvent. Coins
	/// come from the first gem entry with a matching SKU; the refill SKUs restore lives or grant
	/// unlimited lives for six hours on the local clock. The listener is told last.
	/// </summary>
	void OnAndroidInAppProcessingConsumeProduct(GooglePurchaseTemplate purchase)
	{
		string sku = purchase.SKU;
		string price = string.Empty;
		float priceValue = 0f;
		string currencyCode = string.Empty;
		foreach( IAPItem item in allItemList) {
			if(item.sku == sku){
				price = item.price;
				priceValue = item.priceValue;
				currencyCode = item.currencyCode;
				break;
			}
		}
		DataTracker.Instance.PayUser ();

		Dictionary<string, object> eventValues = new Dictionary<string, object>();
		eventValues.Add("product", sku);
		eventValues.Add ("stage", "Stage " + GameDataManager.Instance.MaxReachedStageNumber); 
		Facebook.Unity.FB.LogPurchase(priceValue, currencyCode, eventValues);

		if( !price.Equals(string.Empty) ){
			EventLogManager.sharedManager.saveIAPEvent( sku, priceValue.ToString(), 1 );
		}

		List<ItemGemData> allGemData = GameDataManager.Instance.allGemData;
		foreach( ItemGemData gemData in allGemData) {
			if(gemData.inAppPurchaseProductSKUID.Equals(sku)){
				UserDataManager.Instance.addMoney( gemData.coin );
				break;
			}
		}
		string itemIdOfRefillHeart = "item.refill.stamina";
		if( sku.Equals(itemIdOfRefillHeart) ){
			UserDataManager.Instance.refillHeart();
		}
		string itemIdOfRefillUnlimitedHeart = "item.refill.stamina.time";
		if( sku.Equals(itemIdOfRefillUnlimitedHeart) ){
			DateTime now = DateTime.Now;
			TimeSpan inc = new TimeSpan(0, 6, 0, 0);
			DateTime newTime = now.Add(inc);
			UserDataManager.Instance.unlimitedLifeExpiredAt = newTime;
			UserDataManager.Instance.useUnlimitedLife = true;
		}


		if( mListener != null)
			mListener.purchaseComplete(sku);
	}

	void OnAndroidInAppProductPurchased(BillingResult result)
	{
		if(result.isSuccess)
		{
			OnAndroidInAppProcessingPurchasedProduct(result.purchase);
		}
		else
		{
			if( mListener != null)
				mListener.purchaseFailed();
		}
		UnityEngine.Debug.Log("Purchased Responce: " + result.response.ToString() + " " + result.message);
	}

	void OnAndroidInAppProductConsumed(BillingResult result)
	{
		if(result.isSuccess)
		{
			OnAndroidInAppProcessingConsumeProduct(result.purchase);
		}
		else
		{
			if( mListener != null)
				mListener.purchaseFailed();
		}
		UnityEngine.Debug.Log("Cousume Responce: " + result.response.ToString() + " " + result.message);
	}

	/// <summary>
	/// Static, so it works through GetHelper. On success it subscribes the retrieve handler, then
	/// asks for product details.
	/// </summary>
	static void OnAndroidInAppBillingConnected(BillingResult result)
	{
		if(result.isSuccess)
		{
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnAndroidInAppRetrieveProductsFinished;
			SA_Singleton< AndroidInAppPurchaseManager >.instance.retrieveProducDetails();
		}

		UnityEngine.Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
	}

	static void OnAndroidInAppRetrieveProductsFinished(BillingResult result)
	{
		// Unsubscribes first, so each successful connection handles one retrieval.
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnAndroidInAppRetrieveProductsFinished;

		if(result.isSuccess)
		{
			GetHelper.iapLoaded = true;
			if( SA_Singleton< AndroidInAppPurchaseManager >.instance.inventory.products != null) {
				foreach( GoogleProductTemplate item in SA_Singleton< AndroidInAppPurchaseManager >.instance.inventory.products ) {
					float price = 0;
					// priceValue stays 0 when the price text does not parse as a float.
					float.TryParse(item.price, out price);
					// A product still marked purchased is sent for consumption here.
					if( SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(item.SKU) ){
						SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(item.SKU);
					}
					IAPItem iapItem = new IAPItem( item.description, item.price, item.SKU, item.title, price, item.priceCurrencyCode);
					UnityEngine.Debug.Log( item.SKU + " = " + item.price + " ####  " + item.priceAmountMicros + " #### " + item.priceCurrencyCode);
					// Skips SKUs already listed, so repeated loads keep the first entry and add no
					// duplicates.
					bool exist = false;
					foreach( IAPItem accItem in GetHelper.allItemList){
						if(accItem.sku == item.SKU){
							exist = true;
							break;
						}
					}
					if(!exist) GetHelper.allItemList.Add(iapItem);
				}
			}else{
				UnityEngine.Debug.Log("result.products is null");
			}
			if( GetHelper.mListener != null)
				GetHelper.mListener.requestComplete(GetHelper.allItemList);
		}
		else
		{
			if( GetHelper.mListener != null)
				GetHelper.mListener.requestFailed();
		}
	}
	
	/// <summary>
	/// Mirrors Awake's subscriptions and drops the listener so no callback reaches a destroyed
	/// caller.
	/// </summary>
	void OnDestroy()
	{
		if(Utility.ANDROID_GOOGLE_PLAY)
		{
			AndroidInAppPurchaseManager.ActionProductPurchased 		-= OnAndroidInAppProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed 			-= OnAndroidInAppProductConsumed;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished 		-= OnAndroidInAppBillingConnected;
		}
		else if(Utility.ANDROID_AMAZON)
		{
			AmazonInAppPurchaseManager.ActionLoadStoreFinished 		-= OnAmazonLoadStoreFinished;
			AmazonInAppPurchaseManager.ActionProductPurchased 			-= OnAmazonInAppProductPurchased;
		}

		mListener = null;
		if(SceneSingleton<NotificationCenter>.Instance != null)
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnConfirmPurchaseInfoPopup);
	}

	public void cancelListener()
	{
		mListener = null;
	}

	void showMessage(string message){
	}


	/// <summary>
	/// Tags the alert with the SKU under inapp_sku_key, the key OnConfirmPurchaseInfoPopup looks up
	/// in the notification's userInfo.
	/// </summary>
	void ShowPurchaseInfoPopup( string skuKey){
		if(alertPopupSample == null) return;
		GameObject obj = NGUITools.AddChild( UIPanelFinder.Panel.gameObject, alertPopupSample.gameObject);
		GameAlertPopup popup = obj.GetComponent<GameAlertPopup>();
		if(popup != null){
			popup.setTitle("Alert");
			popup.setMessage("상품 구매 시, 10일 내 구매 영수증 내역을\n메일로 보내주시면 해당 상품에 대하여 환불 가능합니다.");
			popup.callbackParamKey = "inapp_sku_key";
			popup.callbackParamValue = skuKey;
			popup.labelMessage.fontSize = 18;
		}
	}

	protected void OnConfirmPurchaseInfoPopup(Notification notification){
		if(notification.userInfo != null && notification.userInfo.Contains("inapp_sku_key")){
			string skuKey = (string)notification.userInfo["inapp_sku_key"];
			if(!string.IsNullOrEmpty(skuKey)){
			}
		}
	}
	
	/// <summary>
	/// Same popup setup with a plain message and a larger font.
	/// </summary>
	void ShowPurchaseStatusPopup(string message){
		if(alertPopupSample == null) return;
		GameObject obj = NGUITools.AddChild( UIPanelFinder.Panel.gameObject, alertPopupSample.gameObject);
		GameAlertPopup popup = obj.GetComponent<GameAlertPopup>();
		if(popup != null){
			popup.setTitle("Alert");
			popup.setMessage( message );
			popup.labelMessage.fontSize = 25;
		}
	}


	#region FACEBOOK
	/// <summary>
	/// Canvas builds confirm the payment with the server through purchaseCashItem and report
	/// completion only if onPurchaseCashItem accepts the result; an InvalidSessionToken code shows
	/// a duplicate-login error and the listener hears nothing. Other builds report completion at
	/// once.
	/// </summary>
	void OnFacebookInAppProductPurchased(FacebookBillingResult result)
	{
		if(string.IsNullOrEmpty(result.error) ) {
			UnityEngine.Debug.Log("OnFacebookInAppProductPurchased success ====>" + result.sku  + " ::: " + result.payment_id);

			if (Utility.IS_CANVAS_VERSION){
				SceneSingleton<NetworkHandlerEx>.Instance.purchaseCashItem( PurchaseType.PurchaseType_facebook, result.sku, result.payment_id, delegate(NetworkResult t) {
					if(NetworkHandlerCallback.onPurchaseCashItem(t))
					{
						UnityEngine.Debug.Log("inAppProductPurchased success");
						if( mListener != null)
							mListener.purchaseComplete(result.sku);
					}
					else
					{
						if(t.code != null && "InvalidSessionToken".Equals(t.code))
						{
							LoadingPanel.ErrorPopup(
								"Duplicate login",
								"You have an active login with the same facebook account from another browser, browser tab or computer./Refresh browser.");
						}
					}
				});
			}else{
				if( mListener != null)
					mListener.purchaseComplete(result.sku);
			}			
		}else{
			UnityEngine.Debug.Log("OnFacebookInAppProductPurchased fail ====>" + result.sku + " ::: " + result.error);
			if( mListener != null)
				mListener.purchaseFailed();
		}
	}

	/// <summary>
	/// Same merging as the Google Play retrieve handler, from the Facebook manager's ProductIds.
	/// </summary>
	void OnFacebookLoadStoreFinished(bool result)
	{
		UnityEngine.Debug.Log("OnFacebookLoadStoreFinished ====>" + result);
		if(result){
			GetHelper.iapLoaded = true;
			if( SceneSingleton<FacebookInAppPurchaseManager>.Instance.ProductIds != null) {
				foreach(KeyValuePair<string, IAPItem> item in SceneSingleton<FacebookInAppPurchaseManager>.Instance.ProductIds ) {
					IAPItem iapItem = item.Value;
					bool exist = false;
					foreach( IAPItem accItem in GetHelper.allItemList){
						if(accItem.sku == iapItem.sku){
							exist = true;
							break;
						}
					}
					if(!exist) GetHelper.allItemList.Add(iapItem);
				}
			}else{
				UnityEngine.Debug.Log("result.products is null");
			}
			if( GetHelper.mListener != null)
				GetHelper.mListener.requestComplete(GetHelper.allItemList);
		}
		else
		{
			if( GetHelper.mListener != null)
				GetHelper.mListener.requestFailed();
		}
	}
	#endregion




	#region Amazon
	/// <summary>
	/// Amazon grants as soon as the purchase succeeds, with no consume step; the granting matches
	/// the Google Play consume handler apart from price parsing.
	/// </summary>
	void OnAmazonInAppProductPurchased(bool result, string sku, string payment_id)
	{
		if(result) {
			UnityEngine.Debug.Log("OnAmazonInAppProductPurchased success ====>" + sku + " ::: " + payment_id);

			string itemKey = sku;
			string itemPrice = string.Empty;
			foreach( IAPItem item in allItemList) {
				if(item.sku == itemKey){
					itemPrice = item.price;
					break;
				}
			}

			string priceText = itemPrice;
			string tempPriceText = string.Empty;
			double priceValue = 0;
			// Peels leading characters off the price text until the rest parses as a number or one
			// character is left, collecting the peeled prefix. For "$0.99" the prefix is "$" and
			// the value 0.99; an empty price leaves 0.
			while(!double.TryParse(priceText, out priceValue) && priceText.Length > 1){
				tempPriceText += priceText.Substring(0, 1);
				priceText = priceText.Substring(1); 
			}
			tempPriceText = tempPriceText.Replace(" ", string.Empty);
			string currencyCode = "USD";
			// An unrecognised prefix, or a single remaining character, keeps USD.
			if(priceText.Length > 1){
				switch(tempPriceText){
				case "$":
					currencyCode = "USD";
					break;
					
				case "￥":
					currencyCode = "JPY";
					break;
					
				case "£":
					currencyCode = "GBP";
					break;
					
				case "€":
				case "EUR":
					currencyCode = "EUR";
					break;
					
				case "CDN$":
					currencyCode = "CAD";
					break;
				}
			}
			DataTracker.Instance.PayUser ();
			
			Dictionary<string, object> eventValues = new Dictionary<string, object>();
			eventValues.Add("product", sku);
			eventValues.Add ("stage", "Stage " + GameDataManager.Instance.MaxReachedStageNumber); 
			Facebook.Unity.FB.LogPurchase((float)priceValue, currencyCode, eventValues);
			
			// Skipped when the SKU was not in allItemList.
			if( !itemPrice.Equals(string.Empty) ){
				EventLogManager.sharedManager.saveIAPEvent( itemKey, itemPrice, 1 );
			}
			
			
			List<ItemGemData> allGemData = GameDataManager.Instance.allGemData;
			foreach( ItemGemData gemData in allGemData) {
				if(gemData.inAppPurchaseProductSKUID.Equals(sku)){
					UserDataManager.Instance.addMoney( gemData.coin );
					break;
				}
			}
			
			string itemIdOfRefillHeart = "item.refill.stamina";
			if( sku.Equals(itemIdOfRefillHeart) ){
				UserDataManager.Instance.refillHeart();
			}
			string itemIdOfRefillUnlimitedHeart = "item.refill.stamina.time";
			if( sku.Equals(itemIdOfRefillUnlimitedHeart) ){
				DateTime now = DateTime.Now;
				TimeSpan inc = new TimeSpan(0, 6, 0, 0);
				DateTime newTime = now.Add(inc);
				UserDataManager.Instance.unlimitedLifeExpiredAt = newTime;
				UserDataManager.Instance.useUnlimitedLife = true;
			}
			
			
			
			if( mListener != null)
				mListener.purchaseComplete(sku);
		}else{
			UnityEngine.Debug.Log("OnAmazonInAppProductPurchased fail ====>" + sku + " ::: ");
			if( mListener != null)
				mListener.purchaseFailed();
		}
	}

	/// <summary>
	/// Merges the Amazon manager's ProductIds into allItemList as the other load handlers do, then
	/// reports to the listener.
	/// </summary>
	void OnAmazonLoadStoreFinished(bool result)
	{
		UnityEngine.Debug.Log("OnAmazonLoadStoreFinished ====>" + result);
		if(result){
			GetHelper.iapLoaded = true;
			if( SceneSingleton<AmazonInAppPurchaseManager>.Instance.ProductIds != null) {
				foreach(KeyValuePair<string, IAPItem> item in SceneSingleton<AmazonInAppPurchaseManager>.Instance.ProductIds ) {
					IAPItem iapItem = item.Value;
					bool exist = false;
					foreach( IAPItem accItem in GetHelper.allItemList){
						if(accItem.sku == iapItem.sku){
							exist = true;
							break;
						}
					}
					if(!exist) GetHelper.allItemList.Add(iapItem);
				}
			}else{
				UnityEngine.Debug.Log("result.products is null");
			}
			if( GetHelper.mListener != null)
				GetHelper.mListener.requestComplete(GetHelper.allItemList);
		}
		else
		{
			if( GetHelper.mListener != null)
				GetHelper.mListener.requestFailed();
		}
	}
	#endregion
}

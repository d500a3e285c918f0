/*
 * Wraps the Amazon in-app purchasing plugin as a persistent singleton: Awake keeps one instance
 * and registers response listeners, GetProductData and Purchase send requests, and the plugin's
 * asynchronous responses come back to the two handlers. Product lookups fill a SKU-keyed catalogue
 * and raise ActionLoadStoreFinished; purchases raise ActionProductPurchased and, on success,
 * report the receipt as fulfilled. Purchase must run before its response so the failure path can
 * report the SKU it stored.
 */
using System;
using System.Collections.Generic;
using com.amazon.device.iap.cpt;

using UnityEngine;

public class AmazonInAppPurchaseManager : SceneSingleton<AmazonInAppPurchaseManager>
{
    /// <summary>
    /// Starts with an empty delegate so the handlers can raise it with no subscribers and no null
    /// check.
    /// </summary>
    public static event Action<bool, string, string> ActionProductPurchased = delegate (bool purchaseResult, string purchaseSKU, string purchaseToken) { };
    
    /// <summary>
    /// Last SKU passed to Purchase; only read when a purchase response is not a success.
    /// </summary>
    private string _processedSKU;
    public static event Action<bool> ActionLoadStoreFinished = delegate (bool initializationResult) { };

    Dictionary<string, IAPItem> _productsIds = new Dictionary<string, IAPItem>();

    void Awake()
	{
		// A second copy destroys its own object before registering listeners, so each response is
		// handled by one instance.
		var instanceArry = FindObjectsOfType<AmazonInAppPurchaseManager>();
		if (instanceArry.Length > 1) 
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(this);

		var amazonIap = AmazonIapV2Impl.Instance;
		amazonIap.AddPurchaseResponseListener(OnPurchaseResponse);
		amazonIap.AddGetProductDataResponseListener(OnGetProductDataResponse);
	}
	
	void Start()
	{ }

	void Update()
	{ }

	public void GetProductData(List<string> skulist)
	{
		SkusInput skusIn = new SkusInput();
		skusIn.Skus = skulist;

		var amazonIap = AmazonIapV2Impl.Instance;
        var requestData = amazonIap.GetProductData(skusIn);
		string requestId = requestData.RequestId;
    }

    public void Purchase(string sku)
	{
		var amazonIap = AmazonIapV2Impl.Instance;
		var skuIn = new SkuInput();
		skuIn.Sku = sku;

        // Stored before the request because a failed response is reported with this SKU rather
        // than one from a receipt.
        _processedSKU = sku;
        var requestData = amazonIap.Purchase(skuIn);
		string requestId = requestData.RequestId;
	}

	void OnPurchaseResponse(PurchaseResponse args)
	{
        var purchaseStatus = args.Status;
		var requestId = args.RequestId;
		var userId = args.AmazonUserData.UserId;
		var marketPlace = args.AmazonUserData.Marketplace;
        // Both statuses count as owned; any other status goes to the failure event.
        if (purchaseStatus.Equals("SUCCESSFUL") || purchaseStatus.Equals("ALREADY_PURCHASED"))
		{
			var receiptId = args.PurchaseReceipt.ReceiptId;
			var cancelDate = args.PurchaseReceipt.CancelDate;
			var purchaseDate = args.PurchaseReceipt.PurchaseDate;
			var sku = args.PurchaseReceipt.Sku;
			var productType = args.PurchaseReceipt.ProductType;

			// Subscribers are told before the fulfillment notice is sent.
			ActionProductPurchased(true, sku, receiptId);

            var amazonIap = AmazonIapV2Impl.Instance;
            var notifiFulfillData = new NotifyFulfillmentInput();
			notifiFulfillData.ReceiptId = receiptId;
			notifiFulfillData.FulfillmentResult = "FULFILLED";
			amazonIap.NotifyFulfillment(notifiFulfillData);
        }
        else
		{
            ActionProductPurchased(false, _processedSKU, string.Empty);
		}
	}

	void OnGetProductDataResponse(GetProductDataResponse args)
	{
		var requerstId = args.RequestId;
		var getProductStatus = args.Status;

		if (getProductStatus.Equals("SUCCESSFUL"))
		{
			var productdatalist = args.ProductDataMap;
			var unavailableskuList = args.UnavailableSkus;

			foreach (var product in productdatalist)
			{
				var productData = product.Value;				
				var sku = productData.Sku;
				var productType = productData.ProductType;
				var price = productData.Price;
				var title = productData.Title;
				var desc = productData.Description;
				var smallIconUrl = productData.SmallIconUrl;

				// A SKU already in the catalogue keeps its first entry; repeated responses add
				// only new SKUs.
				if (!_productsIds.ContainsKey(sku))
				{
                    IAPItem itemData = new IAPItem( desc, price, sku, title, 0f, string.Empty );
                    _productsIds.Add(sku, itemData);
				}
			}

            ActionLoadStoreFinished(true);
        }
        else
		{
            ActionLoadStoreFinished(false);
		}
	}

    public Dictionary<string, IAPItem> ProductIds
    {
        get
        {
            // An empty catalogue reads as null, so callers must check for null rather than Count.
            if (_productsIds.Count == 0)
                return null;
            return _productsIds;
        }
    }
}

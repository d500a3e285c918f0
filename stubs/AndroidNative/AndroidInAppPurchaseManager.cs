// Android Native plugin stand-in (Google Play billing): the store loads its products; every purchase answers unpaid.
using System;
using System.Collections.Generic;
using StandIns;

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	// Only a test sets this: then purchases are paid. Otherwise every purchase is cancelled.
	public static bool TestPurchasesPay = false;

	public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
	public static event Action<BillingResult> ActionProductPurchased = delegate { };
	public static event Action<BillingResult> ActionProductConsumed = delegate { };

	public const int BILLING_RESPONSE_RESULT_OK = 0;
	public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
	public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

	readonly List<string> skus = new List<string>();
	AndroidInventory _inventory = new AndroidInventory();

	public AndroidInventory inventory
	{
		get { return _inventory; }
	}

	public void resetStore()
	{
		skus.Clear();
	}

	public void addProduct(string sku)
	{
		if (!skus.Contains(sku))
		{
			skus.Add(sku);
		}
	}

	/// <summary>
	/// Setup succeeds on the next frame without making the Google Play billing connection the
	/// plugin makes.
	/// </summary>
	public void loadStore()
	{
		StandInQueue.NextFrame(() => ActionBillingSetupFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Setup successful.")));
	}

	/// <summary>
	/// Each added SKU not yet in the inventory becomes a 0.99 USD product named by its SKU, in
	/// place of the details Google Play sends.
	/// </summary>
	public void retrieveProducDetails()
	{
		foreach (string sku in skus)
		{
			if (_inventory.products.Find(p => p.SKU == sku) == null)
			{
				GoogleProductTemplate product = new GoogleProductTemplate();
				product.SKU = sku;
				product.title = sku;
				product.description = sku;
				product.price = "0.99";
				product.priceAmountMicros = 990000;
				product.priceCurrencyCode = "USD";
				_inventory.products.Add(product);
			}
		}
		StandInQueue.NextFrame(() => ActionRetrieveProducsFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Inventory refresh successful.")));
	}

	public void purchase(string sku)
	{
		GooglePurchaseTemplate purchase = new GooglePurchaseTemplate();
		purchase.SKU = sku;
		if (TestPurchasesPay)
		{
			_inventory.purchases.Add(purchase);
			StandInQueue.NextFrame(() => ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Success", purchase)));
		}
		else
		{
			StandInQueue.NextFrame(() => ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_USER_CANCELED, "User canceled.", purchase)));
		}
	}

	public void consume(string sku)
	{
		GooglePurchaseTemplate purchase = _inventory.purchases.Find(p => p.SKU == sku);
		if (purchase != null)
		{
			_inventory.purchases.Remove(purchase);
			StandInQueue.NextFrame(() => ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Successful consume", purchase)));
		}
		else
		{
			GooglePurchaseTemplate missing = new GooglePurchaseTemplate();
			missing.SKU = sku;
			StandInQueue.NextFrame(() => ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED, "Item not owned.", missing)));
		}
	}
}

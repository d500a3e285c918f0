using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Purchases through Facebook payments (the canvas build). ProductIds holds the store's products by
/// SKU once the store has loaded; it stays empty until then.
/// </summary>
public class FacebookInAppPurchaseManager : SceneSingleton<FacebookInAppPurchaseManager>
{
	public List<KeyValuePair<string, IAPItem>> ProductIds = new List<KeyValuePair<string, IAPItem>>();
}

/*
 * Reads one gem-shop entry from an XML node once, at construction, and exposes it through
 * read-only properties. The store SKU is the node's iap_sku_id prefixed with "item.currency.", so
 * "x" becomes "item.currency.x".
 */
using UnityEngine;
using System.Xml;


public class ItemGemData {
	
	int mID;
	string mName;
	string mInAppProductSKUID;

	int mCoin;
	bool mHot;
	bool mFirstPurchase;

	public ItemGemData(XmlNode _n)
	{
		mID = Utility.XmlParseInt(_n, "index");
		mName = Utility.XmlParseString(_n, "name");

		string sku = Utility.XmlParseString(_n, "iap_sku_id");
		mInAppProductSKUID = "item.currency." + sku;

		mCoin = Utility.XmlParseInt(_n, "gem");
		int hotInt = Utility.XmlParseInt(_n, "hot");
		// Only a parsed value of exactly 1 sets the flag; 0, 2 or -1 all read as false.
		mHot = (hotInt == 1 ? true : false);
		int firstInt = Utility.XmlParseInt(_n, "first_purchase");
		mFirstPurchase = (firstInt == 1 ? true : false);
	}


	/* GETTER & SETTER */

	public int id
	{
		get
		{
			return mID;
		}
	}

	public string name
	{
		get
		{
			return mName;
		}
	}



	public string inAppPurchaseProductSKUID
	{
		get
		{
			return mInAppProductSKUID;
		}
	}

	public int coin
	{
		get
		{
			return mCoin;
		}
	}

	public bool hot
	{
		get
		{
			return mHot;
		}
	}

	public bool first_purchase
	{
		get
		{
			return mFirstPurchase;
		}
	}
}

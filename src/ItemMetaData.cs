/*
 * Holds one shop item parsed from an XML node together with its kind, and derives its item type
 * and store SKU from both. Optional attributes fall back to defaults when their parse throws. The
 * static pair converts between item kinds and the integers 0 to 3 used when parsing.
 */
using UnityEngine;
using System.Xml;
using System;

public class ItemMetaData {
	private int mIndex;
	protected EItemType mItemType;
	protected EItemKindType mItemKindType;
	private string mName;
	private string mDescription;
	private int mPrice;
	private float mActivateTime;
	protected int mValue;

	private string mInAppPurchaseSKUID;
	private int mProductCount;

	public ItemMetaData(XmlNode _n ,EItemKindType _kindType)
	{
		mIndex = Utility.XmlParseInt(_n, "index");
		// The item type is looked up from the index and the kind together, not from the index
		// alone.
		mItemType = Utility.FindItemType(mIndex,_kindType);
		mItemKindType = _kindType;
		mName = Utility.XmlParseString(_n, "name");
		mPrice = Utility.XmlParseInt(_n, "price");
		// value, desc, activate_time and count are optional: a throwing parse gives 0, an empty
		// string, 0 and 1 respectively. index, name, price and iap_sku_id have no such guard, so
		// their failures leave the constructor.
		try
		{
			mValue = Utility.XmlParseInt(_n, "value");
		}catch(Exception){
			mValue = 0;
		}
		try
		{
			string desc = Utility.XmlParseString(_n, "desc");
			mDescription = Utility.lineChangeConvertedString(desc);
		}catch(Exception){
			mDescription = string.Empty;
		}
		try
		{
			mActivateTime = Utility.XmlParseFloat(_n, "activate_time");
		}catch(Exception){
			mActivateTime = 0;
		}

		string skuIDsuffix = Utility.XmlParseString(_n, "iap_sku_id");
		mInAppPurchaseSKUID = getSKUID(skuIDsuffix, _kindType);


		try{
			mProductCount = Utility.XmlParseInt(_n, "count");
		}catch(Exception){
			mProductCount = 1;
		}

	}

	/// <summary>
	/// "-" marks a non-store item and is returned unchanged, which is what IAPItem checks.
	/// Otherwise the kind picks the middle part, so suffix "gem10" with InGame gives
	/// "item.ingame.gem10".
	/// </summary>
	private string getSKUID(string _suffix, EItemKindType _kindType)
	{
		if(_suffix.Equals("-")){
			return _suffix;
		}
		string str = "item.";
		switch(_kindType)
		{
		case EItemKindType.BeforeGame:
			str = str + "beforegame";
			break;
		case EItemKindType.InGame:
			str = str + "ingame";
			break;
		case EItemKindType.AfterGame:
			str = str + "aftergame";
			break;
		}
		str = str + "." + _suffix;
		return str;
	}

	/* GETTER & SETTER */

	public int index
	{
		get
		{
			return mIndex;
		}

	}

	public EItemType itemType
	{
		get
		{
			return mItemType;
		}
	}

	public EItemKindType itemKindType
	{
		get
		{
			return mItemKindType;
		}

	}
	public string name
	{
		get
		{
			return mName;
		}
	}
	public string description
	{
		get
		{
			return mDescription;
		}
	}
	public int price{
		get
		{
			return mPrice;
		}
	}

	public int itemValue
	{
		get
		{
			return mValue;
		}
	}

	public float itemActivateTime
	{
		get
		{
			return mActivateTime;
		}
	}

	public bool IAPItem{
		get
		{
			return !mInAppPurchaseSKUID.Equals("-");
		}
	}

	public string inAppPurchaseSKUID
	{
		get
		{
			return mInAppPurchaseSKUID;
		}
	}

	public int productCount
	{
		get
		{
			return mProductCount;
		}
	}


	/// <summary>
	/// Inverse of itemKindFromParseItemType for the four known kinds. Any other kind gives -1, and
	/// any other integer maps back to Undefined.
	/// </summary>
	public static int itemtypeForParse(EItemKindType kind)
	{
		switch(kind)
		{
		case EItemKindType.BeforeGame:
			return 0;
			
		case EItemKindType.InGame:
			return 1;
			
		case EItemKindType.AfterGame:
			return 2;

		case EItemKindType.Other:
			return 3;
		}
		return -1;
	}

	public static EItemKindType itemKindFromParseItemType(int itemtype)
	{
		switch(itemtype)
		{
		case 0:
			return EItemKindType.BeforeGame;
		case 1:
			return EItemKindType.InGame;
		case 2:
			return EItemKindType.AfterGame;
		case 3:
			return EItemKindType.Other;
		}

		return EItemKindType.Undefined;
	}

}

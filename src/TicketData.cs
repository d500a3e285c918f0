/*
 * Holds one episode ticket's settings read from an XML node: zero-based index, target map, unlock
 * type, coin price, story and quote keys, image index and required star count. translateAllString
 * turns the keys into localized text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

[Serializable]
public class TicketData : LocalStringContainingData
{
    /// <summary>
    /// Localized story pages, set only by translateAllString.
    /// </summary>
    public List<string> storys { get; protected set; }
	
	[SerializeField] private int mIndex;
	[SerializeField] private int mMapID;
	[SerializeField] private ETicketUnlockType mUnlockType;
	[SerializeField] private int mPrice;

	[SerializeField] private int mOpenStarCount;

	private string storyKey;
	/// <summary>
	/// Holds the localization key after construction and the translated text after
	/// translateAllString.
	/// </summary>
	public string quote { get; protected set; }
	
	private int mImageIndex;

	public TicketData(XmlNode _n)
	{			
        mIndex = Utility.XmlParseInt(_n, "index");
        mMapID = Utility.XmlParseInt(_n, "map_id");


		int type = Utility.XmlParseInt(_n, "type");
		mUnlockType = (ETicketUnlockType)type;

        mPrice = Utility.XmlParseInt(_n, "price");

        storyKey = Utility.XmlParseString(_n, "story");
        quote = Utility.XmlParseString(_n, "quote");
        
        
        mImageIndex = Utility.XmlParseInt(_n, "image_index");

        mOpenStarCount = Utility.XmlParseInt(_n, "open_starcnt");
    }
	
	protected override void translateAllString()
	{
		base.translateAllString();
		
		string localString = Localization.Get(storyKey);
		// A "/" in the localized story separates pages. Text with no "/" gives a single page.
		String[] retStrings = localString.Split('/');
		storys = new List<string>();
		foreach (string storyString in retStrings)
		{
			storys.Add(storyString);		
		}
		
		quote = Localization.Get(quote);
	}
	
	#region Property
	public int index { get { return mIndex; } }
	public int mapID { get { return mMapID; } }
	public ETicketUnlockType unlockType { get { return mUnlockType; } }
	public int price { get { return mPrice; } }
	
	public int imageIndex { get { return mImageIndex; } }

    public int openStarCount { get { return mOpenStarCount; } }

    #endregion
}

public class TicketLockObject : MonoBehaviour
{
    private void ticketButtonClicked()
    {
    }
}

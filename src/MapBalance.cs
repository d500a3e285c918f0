/*
 * Two read-only records parsed from balance-table XML nodes with Utility.XmlParseInt: per-stage
 * values for five tiers, and per-episode fail-count bounds that decide when the tier moves.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class MapBalanceTierData
{
	private int mIndex;
	private int mStage;
	private int mValue;
	private List<int> mTierList;
	
	public MapBalanceTierData(XmlNode _n)
	{
		mIndex = Utility.XmlParseInt(_n, "index");
		mStage = Utility.XmlParseInt(_n, "stage");
		mTierList = new List<int>();

		// The attributes tier1 to tier5 land at list positions 0 to 4, so a tier index of 2 reads
		// tier3.
		int tier1 = Utility.XmlParseInt(_n, "tier1");
		int tier2 = Utility.XmlParseInt(_n, "tier2");
		int tier3 = Utility.XmlParseInt(_n, "tier3");
		int tier4 = Utility.XmlParseInt(_n, "tier4");
		int tier5 = Utility.XmlParseInt(_n, "tier5");

		mTierList.Add (tier1);
		mTierList.Add (tier2);
		mTierList.Add (tier3);
		mTierList.Add (tier4);
		mTierList.Add (tier5);

	}

	public int index
	{
		get
		{
			return mIndex;
		}
	}
	
	public int stage
	{
		get
		{
			return mStage;
		}
	}

	public List<int> tierList
	{
		get
		{
			return mTierList;
		}
	}

}

public class MapBalanceTierSelectData
{
	public int mEpisode;
	public int mFailCountLow;
	public int mFailCountHigh;
	
	public MapBalanceTierSelectData(XmlNode _n)
	{
		mEpisode = Utility.XmlParseInt(_n, "episode");
		// A fail count below low or above high moves the tier, and one within the bounds keeps it.
		mFailCountLow = Utility.XmlParseInt(_n, "low");
		mFailCountHigh = Utility.XmlParseInt(_n, "high");
	}

	public int episode {
		get {
			return mEpisode;
		}
	}
	
	public int failCountLow {
		get {
			return mFailCountLow;
		}
	}
	
	public int failCountHigh {
		get {
			return mFailCountHigh;
		}
	}
}

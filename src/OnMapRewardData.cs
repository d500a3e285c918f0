using UnityEngine;
using System.Xml;

/// <summary>
/// A reward lying on the map at one stage's guide, read from the map reward table.
/// </summary>
public class OnMapRewardData {
	int mIndex;
	int mMapID;
	EOnMapRewardType mType;
	int mRewardValue;

	public OnMapRewardData (XmlNode _n) {
		mIndex = Utility.XmlParseInt(_n, "index");
		mMapID = Utility.XmlParseInt(_n, "mapID");
		// The number is cast unchecked, like the other tables' type columns.
		mType = (EOnMapRewardType)Utility.XmlParseInt(_n, "type");
		mRewardValue = Utility.XmlParseInt(_n, "rewardValue");
	}

	// Property
	public int index {
		get { return mIndex; }
	}
	public int mapID {
		get { return mMapID; }
	}
	public EOnMapRewardType type {
		get { return mType; }
	}
	public int rewardValue {
		get { return mRewardValue; }
	}
}

/*
 * Holds one boss's settings read from an XML node: an index, the opening attack's tile count, and
 * the decay cap read from map_count.
 */
using UnityEngine;
using System.Xml;

public class BossData {
	int mIndex;
	int mStartCount;
	int mMaxCount;

	public BossData (XmlNode _n) {
		mIndex = Utility.XmlParseInt(_n, "index");
		mStartCount = Utility.XmlParseInt(_n, "start_count");
		mMaxCount = Utility.XmlParseInt(_n, "map_count");
	}
	
	// Property
	public int index {
		get { return mIndex; }
	}
	public int startCount {
		get { return mStartCount; }
	}
	public int maxCount {
		get { return mMaxCount; }
	}
}

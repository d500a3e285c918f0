using UnityEngine;
using System.Xml;

/// <summary>
/// One achievement of the achievement table, found by what it counts.
/// </summary>
public class AchievementData {
	int mIndex;
	EAchievementType mType;

	public AchievementData (XmlNode _n) {
		mIndex = Utility.XmlParseInt(_n, "index");
		mType = (EAchievementType)Utility.XmlParseInt(_n, "type");
	}

	// Property
	public int index {
		get { return mIndex; }
	}
	public EAchievementType type {
		get { return mType; }
	}
}

using UnityEngine;
using System.Xml;

/// <summary>
/// One step of an achievement category (achievement-ex table): the goal value, its reward and the
/// store's achievement id. name and desc are localization keys.
/// </summary>
public class AchievementExData {
	int mIndex;
	string mCategory;
	int mStep;
	int mValue;
	string mName;
	string mDesc;
	EAchievementRewardType mRewardType;
	int mRewardValue;
	string mAchievementID;

	public AchievementExData (XmlNode _n) {
		mIndex = Utility.XmlParseInt(_n, "index");
		mCategory = Utility.XmlParseString(_n, "category");
		mStep = Utility.XmlParseInt(_n, "step");
		mValue = Utility.XmlParseInt(_n, "value");
		mName = Utility.XmlParseString(_n, "name");
		mDesc = Utility.XmlParseString(_n, "desc");
		mRewardType = (EAchievementRewardType)Utility.XmlParseInt(_n, "rewardType");
		mRewardValue = Utility.XmlParseInt(_n, "rewardValue");
		mAchievementID = Utility.XmlParseString(_n, "achievementID");
	}

	// Property
	public int index {
		get { return mIndex; }
	}
	public string category {
		get { return mCategory; }
	}
	public int step {
		get { return mStep; }
	}
	public int value {
		get { return mValue; }
	}
	public string name {
		get { return mName; }
	}
	public string desc {
		get { return mDesc; }
	}
	public EAchievementRewardType rewardType {
		get { return mRewardType; }
	}
	public int rewardValue {
		get { return mRewardValue; }
	}
	// An item reward gives the item whose EItemType number is the reward value.
	public EItemType itemType {
		get { return (EItemType)mRewardValue; }
	}
	public string achievementID {
		get { return mAchievementID; }
	}
}

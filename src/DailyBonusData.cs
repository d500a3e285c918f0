using UnityEngine;
using System.Xml;

/// <summary>
/// One day's reward of a daily bonus phase (daily table). Event stage rewards are rows of the same
/// table in a phase the daily cycle never reaches.
/// </summary>
public class DailyBonusData {
	int mIndex;
	int mPhase;
	EDailyBonusType mType;
	int mRewardCoin;
	EItemType mRewardItemType;
	int mRewardItemCount;

	public DailyBonusData (XmlNode _n) {
		mIndex = Utility.XmlParseInt(_n, "index");
		mPhase = Utility.XmlParseInt(_n, "phase");
		mType = (EDailyBonusType)Utility.XmlParseInt(_n, "type");
		mRewardCoin = Utility.XmlParseInt(_n, "rewardCoin");
		// rewardItemType holds the item's index in its own item table; rows that give no item
		// keep Invalid, which is what the reward popups test for.
		int itemIndex = Utility.XmlParseInt(_n, "rewardItemType");
		if (mType == EDailyBonusType.BGameItem) {
			mRewardItemType = Utility.FindItemType(itemIndex, EItemKindType.BeforeGame);
		} else if (mType == EDailyBonusType.InGameItem) {
			mRewardItemType = Utility.FindItemType(itemIndex, EItemKindType.InGame);
		} else {
			mRewardItemType = EItemType.Invalid;
		}
		// For UnlimitedHeart this count is minutes.
		mRewardItemCount = Utility.XmlParseInt(_n, "rewardItemCount");
	}

	// Property
	public int index {
		get { return mIndex; }
	}
	public int phase {
		get { return mPhase; }
	}
	public EDailyBonusType type {
		get { return mType; }
	}
	public int rewardCoin {
		get { return mRewardCoin; }
	}
	public EItemType rewardItemType {
		get { return mRewardItemType; }
	}
	public int rewardItemCount {
		get { return mRewardItemCount; }
	}
}

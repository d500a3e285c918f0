/// <summary>
/// Reward of an achievement step; the achievement-ex table stores it as its number in the
/// "rewardType" column. Item gives the item whose EItemType number is the reward value.
/// </summary>
public enum EAchievementRewardType{
	Invalid = -1,
	Coin = 0,
	Live = 1,
	Item = 2,
};

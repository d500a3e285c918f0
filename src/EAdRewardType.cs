/// <summary>
/// What a rewarded ad gives; the ad reward table stores it as its number in the "type" column.
/// </summary>
public enum EAdRewardType{
	Invalid = -1,
	Money = 0,
	Heart = 1,
	Stamina = 2,
	FreeHeart = 3,
	Item_BeforeGame = 4,
	Item_InGame = 5,
	Item_Roulette = 6,
	WickedStage = 7,
};

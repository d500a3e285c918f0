/// <summary>
/// Reward placed on a map guide; the map reward table stores it as its number in the "type"
/// column. The name also ends the reward sprite's object name.
/// </summary>
public enum EOnMapRewardType{
	Stamina = 0,
	Money = 1,
	Item_BeforeGame = 2,
	Item_InGame = 3,
};

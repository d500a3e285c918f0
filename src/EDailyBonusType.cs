/// <summary>
/// What a daily (or event) reward gives; the daily table stores it as its number in the "type"
/// column.
/// </summary>
public enum EDailyBonusType{
	Coin = 0,
	BGameItem = 1,
	InGameItem = 2,
	UnlimitedHeart = 3,
};

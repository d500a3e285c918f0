/// <summary>
/// What an achievement counts; the achievement table stores it as its number in the "type" column.
/// </summary>
public enum EAchievementType{
	Invalid = -1,
	BuyCoin = 0,
	BuyInAppItem,
	UseCoin,
	UseItem,
	UseItemInLevel,
	LevelUp,
	MakeM4,
	MakeM5,
	MakeBigM6,
	UseExplosive,
	BlockBust,
	BlockBustInOnePhase,
	ShuffleInOnePhase,
	Combo,
};

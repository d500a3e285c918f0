/// <summary>
/// Item types are laid out in ranges (Utility.FindItemType): before-game items are their table
/// index (0 to 6), in-game items are 100 plus their table index, and the after-game kind is 115.
/// The markers bound the ranges exclusively. Get2Time and M1 are the older names of the
/// before-game bounds and M4 of BGame_M4.
/// </summary>
public enum EItemType{
	Invalid = -1,
	BeforeGameIndexStart = -1,
	_BGame_Start_ = -1,
	Get2Time = -1,

	BGame_M4 = 0,
	M4 = 0,
	BGame_M5 = 1,
	BGame_M6 = 2,
	BGame_RemoveOneColorPermanant = 3,
	BGame_AddMoveCount = 4,
	BGame_RandomBomb = 5,
	BGame_7Combo = 6,

	BeforeGameIndexEnd = 7,
	_BGame_End_ = 7,
	M1 = 7,
	BGame_8Combo = 8,

	InGameIndexStart = 99,
	InGame_M5 = 100,
	InGame_M6 = 101,
	InGame_8Combo = 102,
	InGame_Shuffle = 103,
	InGame_BombShuffle = 104,
	InGame_RemoveOneArea = 105,
	InGame_RemoveAreas = 106,
	InGame_FreezeGravity = 107,
	InGame_DeactivateVirus = 108,
	InGame_Sheild = 109,
	InGame_EnhancePower = 110,
	InGame_IgniteAllExplosive = 111,
	InGameIndexEnd = 112,
};

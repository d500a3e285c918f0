/// <summary>
/// Tile types. The code compares and casts these values, so the numbers are fixed:
/// negative types make no tile; 3..14 are the bombs a tile can fire (isTileBombCanShoot),
/// with the six cauldron bombs at 8..13 in recipe order (M4+M4 .. M6+M6); 24..30 are the
/// combo explosives (isTileExplosive); 101..200 are obstacles drawn by TileObsSprite.
/// Members marked as markers only bound ranges and are never set on a tile.
/// </summary>
public enum ETileType {
	EmptyOnStart = -3,
	Empty = -2,
	Closed = -1,

	Normal = 0,
	// marker: every bomb a match makes lies between Mirror and Clock
	Mirror = 1,
	// marker: bonus bombs lie between __Cannon_Start__ and Invalid
	__Cannon_Start__ = 2,

	// bombs that fire (3..14)
	Bomb_Clear = 3,
	Bomb_M4 = 4,
	Bomb_M5 = 5,
	Bomb_M6 = 6,
	Bomb_Special = 7,
	Bomb_Explosive_3COMBO = 8,
	Bomb_Explosive_Chess = 9,
	Bomb_Explosive_CrossDiagonal = 10,
	Bomb_Explosive_Clear = 11,
	Bomb_Explosive_7COMBO = 12,
	Bomb_Explosive_5COMBO = 13,
	Konbu = 14,

	Invalid = 15,
	// marker: last type that shows the aim
	TNT = 16,
	TimeBomb = 17,
	// marker: every bomb a match makes lies between Mirror and Clock
	Clock = 18,
	// marker: bombs up to WoodBox or from Konbu on are pushed by the magic swamp
	WoodBox = 19,
	// markers bounding the explosive range
	ExplosiveMarbleLine = 20,
	Vertical = 21,
	__Firework_Start__ = 22,
	__Explosive_Start__ = 23,

	// combo explosives (24..30)
	Explosive_Hor = 24,
	Explosive_Ver = 25,
	Explosive_3COMBO = 26,
	Explosive_CrossDiagonal = 27,
	Explosive_Chess = 28,
	Explosive_5COMBO = 29,
	Explosive_7COMBO = 30,

	// markers closing the explosive range
	Magic = 31,
	TriColorMarble = 32,
	__Case_End__ = 33,

	// tiles drawn by the tile sprite
	Normal_SameColor = 34,
	Egg = 35,
	EggLizard = 36,
	Lizard = 37,
	Bubble = 38,
	Cauldron = 39,
	DWARF = 40,
	ClosedCrown = 41,
	BLOCK = 42,
	Gem = 43,
	Coin = 44,
	RainbowGem = 45,
	StarGem = 46,
	Monster = 47,

	// bomb combinations and other shot kinds
	Bomb_Edge = 50,
	Bomb_Cross = 51,
	Bomb_BigM4 = 52,
	Bomb_BigM6 = 53,
	Bomb_BiggerM6 = 54,
	Explosive_AllBomb = 55,
	Explosive_SmallBomb = 56,
	Explosive_BigBomb = 57,
	Explosive_Line_ForTreasure = 58,

	// the ending's bombs are plain bombs (an aliased value may print under either name)
	Striped_Horizontal = Bomb_M4,
	Wrapped = Bomb_M6,
	// markers: the bombs TileUISprite aims at
	Bomb1 = Bomb_Clear,
	Bomb4 = Konbu,

	// marker: obstacles lie between Normal_Max and Booster_Min
	Normal_Max = 100,

	// obstacles (101..200)
	Metal = 101,
	Torch = 102,
	Stone = 103,
	Rock = 104,
	Wire = 105,
	Virus = 106,
	WeakVirus = 107,
	Crystal = 108,
	CrystalVirus = 109,
	CrystalWeakVirus = 110,
	Treasure = 111,
	Chicken = 112,
	GearL = 113,
	GearR = 114,
	Mirror_Target = 115,
	Mirror_Disabled = 116,
	Garbage = 117,

	Booster_Min = 201,

	// markers
	__Bomb_Start__ = 300,
	INGREDIENT1 = 301,
	INGREDIENT4 = 302,
	RainbowBox = 303,
	TreasureBox = 304,
}

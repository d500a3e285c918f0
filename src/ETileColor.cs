/// <summary>
/// Tile colours. The board colours are 0..7 and are drawn by index up to the map's colour
/// count. Eggs have colours of their own that match only each other; Violet marks the last
/// colour that can match, so the egg colours lie inside it. The special colours lie past
/// CountOf_ETileColor and never match.
/// </summary>
public enum ETileColor {
	Invalid = -1,
	Red = 0,
	Green = 1,
	Blue = 2,
	Yellow = 3,
	Orange = 4,
	Pink = 5,
	Brown = 6,
	White = 7,
	Egg = 8,
	EggLizard = 9,
	Violet = EggLizard,
	CountOf_ETileColor = 10,
	Gold = 11,
	Grey = 12,
	Block = 13,
}

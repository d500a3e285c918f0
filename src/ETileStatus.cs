/// <summary>
/// Status of a board cell. Negative values hold no playable tile (Blocked is the lowest);
/// a positive value marks a removed tile and is the EMovingDirection it was removed with.
/// </summary>
public enum ETileStatus {
	Blocked = -4,
	Thrown = -3,
	WillBeShuffled = -2,
	Empty = -1,
	Normal = 0,
	Default = Normal,
}

/// <summary>
/// Direction of a move or match. Horizontal and Vertical are 1 and 2 (a random bomb
/// direction is drawn from them); every value is positive, as a removed tile's status
/// stores it.
/// </summary>
public enum EMovingDirection {
	Horizontal = 1,
	Vertical = 2,
	Both = 3,
	Neutral = 4,
}

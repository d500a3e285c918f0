/// <summary>
/// Kind of bomb animation that TileAnimationMaker creates.
/// </summary>
public enum EAnimatingType {
	NoAnimation = 0,
	Laser,
	Rainbow,
	Bomb_Ignite,
	Horizontal,
	Vertical,
	Diagonal,
	Cross,
	BigCross,
	Composition_M4_M5,
	Composition_M5_M6,
	Chess,
	BigBomb,
	Decayed,
}

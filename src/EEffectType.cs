/// <summary>
/// The kinds of Effect that EffectFactory makes.
/// </summary>
public enum EEffectType {
	Text = 0,
	Sprite,
	Tile,
	AfterMatch,
	NumberLabel,
	Line,
}

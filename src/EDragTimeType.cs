/// <summary>
/// Whose drag sets the tile move time: the player's or the AI's.
/// </summary>
public enum EDragTimeType {
	NormalDrag = 0,
	AIDrag,
}

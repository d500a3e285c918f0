/// <summary>
/// Achievement a ShareData shares.
/// </summary>
public enum EShareDataType {
	SAVE_DWARF,
	COLLECT_APPLE,
	REMOVE_MIRROR,
	ACHIEVE_SCORE,
	CLEAR_EPISODE,
	REACH_THE_TOP,
}

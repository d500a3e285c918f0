/// <summary>
/// Progress of a TileTreasureOpener flying to its treasure.
/// </summary>
public enum ETreasureOpenerStatus {
	Made = 0,
	Moving,
	Complete,
}

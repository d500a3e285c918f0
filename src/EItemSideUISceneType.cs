/// <summary>
/// Scene an item side bar is in.
/// </summary>
public enum EItemSideUISceneType {
	Map,
	Game,
}

/// <summary>
/// Kind of item side bar. The value is the index of its sample in ItemSideUIManager.sampleList;
/// InGame and BGame tell an item button whether it is used in the game or before it.
/// </summary>
public enum EItemSideUIType {
	GameItem = 0,
	StageItem = 1,
	MapItem = 2,
	InGame = 3,
	BGame = 4,
}

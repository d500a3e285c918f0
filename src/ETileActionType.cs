/// <summary>
/// What a bomb does to the tiles it reaches: marks them (Check, Uncheck) or removes them.
/// The values before Remove only mark.
/// </summary>
public enum ETileActionType {
	Check = 0,
	Uncheck = 1,
	Remove = 2,
	RemoveRecursive = 3,
}

/// <summary>
/// Where UIAutoPositionMaker places its object on the screen.
/// </summary>
public enum EAutoPositionType {
	LeftUpperPos,
	RightUpperPos,
	LeftLowerPos,
	CenterXScale,
}

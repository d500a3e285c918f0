/// <summary>
/// Phase of the current touch.
/// </summary>
public enum ETouchStatus {
	TouchEnded = 0,
	TouchBegan,
	TouchMoving,
}

/// <summary>
/// What the crosshair shows: nothing, or the aim of a bomb.
/// </summary>
public enum ECrosshairType {
	Disabled = 0,
	Bomb,
}

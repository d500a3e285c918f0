/// <summary>
/// Gravity direction, read as 0..3 by GravityManager: Up/Down and Left/Right are pairs,
/// and clockwise runs Down, Left, Up, Right. The value also names the marker sprite.
/// </summary>
public enum EGravityDirection {
	Invalid = -1,
	Down = 0,
	Up = 1,
	Left = 2,
	Right = 3,
}

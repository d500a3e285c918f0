/// <summary>
/// How the gravity turns at a change; read as a number from the gravity data.
/// </summary>
public enum EGravityStepChange {
	NoChange = 0,
	RandomChange,
	ClockWise,
	CounterClockWise,
	UpAndDown,
	LeftAndRight,
	DownStable,
	UpStable,
	LeftStable,
	RightStable,
}

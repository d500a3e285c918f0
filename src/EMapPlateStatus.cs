/// <summary>
/// State of the map plate: only Stopped lets the player drag it and tap stages.
/// </summary>
public enum EMapPlateStatus {
	Stopped,
	Started,
	DataLoading,
	MovingNext,
	Zooming,
}

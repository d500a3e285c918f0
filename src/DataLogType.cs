/// <summary>
/// Kind of a play-data log entry: which bomb was composed or shot, or MapBug when none applies.
/// </summary>
public enum DataLogType
{
	MapBug = 0,
	BombCompose45,
	BombCompose46,
	BombCompose56,
	BombShootM4,
	BombShootM5,
	BombShootM6,
}

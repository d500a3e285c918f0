/// <summary>
/// How a stage was entered. The map calls a replay AlreadyCleared and the wicked stage map calls
/// it RetryAlreadyCleared; both are the same value.
/// </summary>
public enum EGameEntranceType{
	LatestStageOnMap = 0,
	AlreadyCleared = 1,
	RetryAlreadyCleared = 1,
};

/// <summary>
/// Why a stage was lost. None is the plain loss: the move or time limit ran out.
/// </summary>
public enum EGameFailType{
	None,
	TimeBombCountdownEnded,
	OverShuffled,
	BeatenByBoss,
};

/// <summary>
/// Ending phase of a stage. TileManager.endGame sets Succeeded_Initial or Failed; the success
/// ending then goes on to Succeeded_Replace and Succeeded_Explosive.
/// </summary>
public enum EGameEndingStatus{
	NotEnded,
	Failed,
	Succeeded_Initial,
	Succeeded_Replace,
	Succeeded_Explosive,
};

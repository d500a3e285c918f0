/// <summary>
/// Play result in the numbering of EGameClearedStatus: Success1Star equals ClearedNormal, so any
/// cleared status is at or above it.
/// </summary>
public enum EGamePlayResult{
	Success1Star = (int)EGameClearedStatus.ClearedNormal,
};

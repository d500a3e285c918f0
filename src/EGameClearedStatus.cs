/// <summary>
/// Result of the last stage played. Callers read a value above 1 as cleared
/// ((int)GameManager.Instance.clearedStatus > 1), and compare it with EGamePlayResult.Success1Star,
/// which has the value of ClearedNormal.
/// </summary>
public enum EGameClearedStatus{
	NotCleared = 0,
	ClearedNormal = 2,
	ClearedBoss = 3,
};

/// <summary>
/// Owner of a bomb on a boss stage; tiles start Neutral.
/// </summary>
public enum EBossMapStatus{
	Neutral,
};

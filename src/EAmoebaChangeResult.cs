/// <summary>
/// Result of one amoeba spreading step.
/// </summary>
public enum EAmoebaChangeResult {
	Invalid = -1,
	NotExistAmoebaTiles = 0,
	AmoebaTileChanged,
	WaitingDisappearCondition,
}

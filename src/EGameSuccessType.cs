/// <summary>
/// Stage goal. The value is the goal_type number of the stage data and the index into
/// TargetObjectManager.targetObjects. Score is the older name of OverScore; None means no goal.
/// </summary>
public enum EGameSuccessType{
	None = -1,
	OverScore = 0,
	Score = 0,
	RemoveShadow = 1,
	GatherMarble = 2,
	ShootDwarf = 3,
	AchieveMission = 4,
	BreakMirror = 5,
	CollectSomething = 6,
	MakeExplosiveBomb = 7,
};

/// <summary>
/// Progress of a stage's tutorial in TileTutorialManager.
/// </summary>
public enum ETutorialStatus{
	NotExist = 0,
	Ready,
	Processing,
	Paused,
	Completed,
};

/// <summary>
/// Kind of one tutorial step; the tutorial table stores it as its number in the "type" column,
/// and the number is also the index of the step's sample in TileTutorialManager.layerSampleList.
/// Dialogue2 is the dialogue made in code for a bomb step.
/// </summary>
public enum ETutorialDataType{
	Dialogue = 0,
	Guide = 1,
	BombShoot = 2,
	BombMake = 3,
	Dialogue2 = 4,
};

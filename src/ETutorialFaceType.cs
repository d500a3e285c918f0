/// <summary>
/// Face of the tutorial guide; the tutorial table stores it as its number in the "face" column.
/// </summary>
public enum ETutorialFaceType{
	Normal = 0,
	Smile = 1,
	Sad = 2,
};

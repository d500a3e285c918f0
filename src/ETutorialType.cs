/// <summary>
/// Kind of a misc tutorial layer (TutorialMiscLayer.setTutorialType). No kind is named anywhere yet.
/// </summary>
public enum ETutorialType{
};

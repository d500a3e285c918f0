/// <summary>
/// Praise shown after a combo. The name is the text and the value sets the size
/// (PartyTime_Ending at 8 is full size).
/// </summary>
public enum EEffectAfterMatchType {
	_ERROR_ = -1,
	Nice = 2,
	Hooray = 4,
	Welldone = 6,
	Magic = 7,
	PartyTime_Ending = 8,
}

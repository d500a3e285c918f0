/// <summary>
/// Continue offers after a loss; the other-item table stores it as its number in the "type"
/// column. AddMoreMoveWhenFail is 0, the offer a stage without move or time limit falls back to.
/// </summary>
public enum EEtcItemType{
	AddMoreMoveWhenFail = 0,
	AddMoreTimeWhenFail = 1,
	AddMoreCountdownWhenFailTimeBomb = 2,
};

/// <summary>
/// What happens at a stage on the map; the stage event table stores it as its number in the
/// "type" column.
/// </summary>
public enum EStageEventType{
	Theme = 0,
	EventReview = 1,
	EventReviewPopup = 2,
	EventAnimationStageStart = 3,
	EventAnimationStage = 4,
	EventWickedStagePopup = 5,
	EventWickedStageButton = 6,
};

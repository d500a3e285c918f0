/// <summary>
/// Names under which EventStageManager and EventButton save the event's state (the name is the
/// saved key).
/// </summary>
public enum EEventSaveFilePath{
	EventClearCount,
	EventCurrentStage,
	EventStartTime,
	EventEndTime,
	EventStageRestartTime,
	IsEventButtonClick,
	IsEventOver,
	IsEventAllStageClear,
	IsResetFullTimer,
	IsFullTimeClockStart,
	IsCompletePopupActive,
	IsTimeOver,
};

/// <summary>
/// Stage kind; the value is the stageType number of the stage data. Wicked and event stages are
/// also set in code after loading (MapData.setStageType).
/// </summary>
public enum EStageType{
	Normal = 0,
	Story = 1,
	WickedStage = 2,
	EventStage = 3,
};

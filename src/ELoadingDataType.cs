/// <summary>
/// A table's position in GameDataManager.setSrcList (Google Play / Amazon order), which loadData
/// and loadConfigData cast to this enum. New tables are added at the end, in step with setSrcList.
/// MapDataConfig has no file of its own and shares the map table's position.
/// </summary>
public enum ELoadingDataType{
	MapData = 0,
	MapDataConfig = 0,
	TreasureProb = 1,
	ItemBeforeGame = 2,
	ItemInGame = 3,
	ItemCurrency = 4,
	ItemETC = 5,
	ScoreTable = 6,
	BossData = 7,
	GravityData = 8,
	MarbleData = 9,
	OnMapRewardData = 10,
	ExpTable = 11,
	EtcGameData = 12,
	TicketData = 13,
	AchievementData = 14,
	AchievementExData = 15,
	DailyBonusData = 16,
	TutorialData = 17,
	StageEventData = 18,
	WickedStageMapData = 19,
	TimeBombData = 20,
	AdRewardData = 21,
	MapBalanceData = 22,
	DropObstacleProb = 23,
	MapBalanceTierData = 24,
	TierSelectData = 25,
	EventStageData = 26,
};

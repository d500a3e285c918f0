/// <summary>
/// Placement names; AdsManager keys each network's zone table by their ToString().
/// </summary>
public enum AdsPlacementType{
	ItemRecommend,
	FreeHeart,
	FreeRoulette,
	WickedStage,
};

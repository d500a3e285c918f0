/// <summary>
/// Enums for an ad's readiness, how a shown ad ended, and the ad format.
/// </summary>
public enum EAdsReadyState{
	NotInitialized = -1,
	Ready = 0,
	NotReady = 1,
	Loading = 2,
	Limited = 3,
};

public enum EAdsResult{
	Finished,
	Skipped,
	Failed,
};

public enum EAdsType{
	Interstitial,
	RewardedVideo,
};

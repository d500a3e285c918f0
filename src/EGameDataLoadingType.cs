/// <summary>
/// Where GameDataManager reads its tables from: the bundled resources (0, the one GameStartManager
/// translates) or XML saved from the web.
/// </summary>
public enum EGameDataLoadingType{
	InResource = 0,
	InWeb = 1,
};

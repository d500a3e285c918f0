/// <summary>
/// Key of GameDataManager's reward table. No reward is named anywhere yet.
/// </summary>
public enum EGameRewardType{
};

/// <summary>
/// Game scene music; the value indexes GameSceneSound.bgmList.
/// </summary>
public enum EGameSceneBGM {
	NormalGame = 0,
	BossGame = 1,
}

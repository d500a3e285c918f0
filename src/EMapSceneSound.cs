/// <summary>
/// Sound effects of the map scene. The value is the index of the clip in MapSceneSound.sfxList.
/// </summary>
public enum EMapSceneSound {
	PopupAppear = 0,
	TicketOpen = 1,
	MirrorAppear = 2,
	MoveCurrentPosition = 3,
	BossHandAppear = 4,
	MoveNewChapterCurrentPosition = 5,
	CoinUse = 6,
	SettingButtonClick = 7,
	ItemButtonClick = 8,
	MapUnlock = 9,
}

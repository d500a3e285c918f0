/*
 * Each test drives the map scene the way a player would, through GameHost clicks, drags and waits,
 * starting from a fresh save that Map or GameTestHost.Start builds. Save state is set directly on
 * the managers (GameDataManager, ProcessSaveManager, UserDataManager, AchievementExManager),
 * either before the intro so the map is built from it, or on the map followed by a
 * BackChapterButton reload so the map reacts to it. Results are read from the scene's components,
 * the UserDataManager fields and host.Dump text. Each test ends by asserting that the engine
 * logged no exceptions.
 */
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The map's own menus and moves: chapter buttons, the mini map, dragging the plate, the popups
/// at map start, the story book, achievements, options, leaderboard, roulette and survey.
/// </summary>
[Collection("game")]
public class MapMenuTests
{
	// The start on a save where stage 1-14 is cleared (stage 14, chapter 2's first, is next);
	// with ticketUnlocked chapter 2 is open. The daily bonus at map start is taken.
	static GameHost Map(string name, bool chapterEnd = false, bool ticketUnlocked = false)
	{
		// Start drops the singletons and points the game at a new save folder, so every call
		// begins as a new install; the 3 s wait lets the intro load before the save is edited.
		GameHost host = GameTestHost.Start(name);
		host.Wait(3);
		// Both save edits come before IntroToMap, so the map is built from them rather than from
		// the default first-stage save.
		if (chapterEnd)
			GameDataManager.Instance.SaveStageNumber(14, true);
		if (ticketUnlocked)
			ProcessSaveManager.sharedManager.setTicketUnlocked(0);
		GameTestHost.IntroToMap(host);
		GameTestHost.TakeDailyBonus(host);
		return host;
	}

	/// <summary>
	/// Reads the local y of the scene's single MapPlateDraggable; the drag test treats a smaller
	/// value as the plate having moved down.
	/// </summary>
	static float PlateY()
	{
		return Object.FindObjectOfType<MapPlateDraggable>().transform.localPosition.y;
	}

	[Fact]
	public void ChapterButtonsMoveBetweenOpenChapters()
	{
		// Both flags are needed for this test: stage 14 reached puts the marker in chapter 2, and
		// the ticket opens chapter 2, so the map starts on chapter 2.
		GameHost host = Map("chapters", chapterEnd: true, ticketUnlocked: true);
		Assert.Equal(2, UserDataManager.Instance.CurrentChapterNumber);
		Assert.Contains("INDEX:14/2-1", host.Dump("MapPlate"));

		// Back then Next is a round trip; the 4 s waits cover each reload, and the MapPlate dump
		// shows which chapter's stage buttons are drawn (1-14 closes chapter 1, 2-1 opens chapter
		// 2).
		Assert.True(host.Click("BackChapterButton"));
		host.Wait(4);
		Assert.Equal(1, UserDataManager.Instance.CurrentChapterNumber);
		Assert.Contains("INDEX:13/1-14", host.Dump("MapPlate"));

		Assert.True(host.Click("NextChapterButton"));
		host.Wait(4);
		Assert.Equal(2, UserDataManager.Instance.CurrentChapterNumber);
		Assert.Contains("INDEX:14/2-1", host.Dump("MapPlate"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MiniMapCellJumpsToItsChapter()
	{
		GameHost host = Map("minimap", chapterEnd: true, ticketUnlocked: true);
		// The mini map button is reached through the option menu, so both clicks come first, with
		// one wait for the popup.
		Assert.True(host.Click("OptionButton"));
		Assert.True(host.Click("MiniMapButton"));
		host.Wait(1);
		MiniMapItemCell cell = Object.FindObjectOfType<MiniMapItemCell>();
		Assert.Equal("1", cell.labelChapterIndex.text);
		Assert.Equal("minimap_1", cell.spriteEpisodeImage.spriteName);

		// The map starts on chapter 2 here, so landing on chapter 1 with 1-1 on the plate shows
		// the jump came from the cell.
		Assert.True(host.Click("MiniMapItemCell(Clone)"));
		host.Wait(4);
		Assert.Null(Object.FindObjectOfType<MiniMapPopup>());
		Assert.Equal(1, UserDataManager.Instance.CurrentChapterNumber);
		Assert.Contains("INDEX:0/1-1", host.Dump("MapPlate"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DraggingScrollsThePlateWithinTheBackground()
	{
		GameHost host = Map("drag");
		float start = PlateY();
		// the finger goes down the screen: the plate follows and glides on to its lower edge
		host.Press(360, 900);
		host.Drag(360, 800);
		host.Drag(360, 600);
		float dragged = PlateY();
		Assert.True(dragged < start - 150, "plate at " + dragged + " from " + start);
		host.Release(360, 600);
		// After the release the plate keeps gliding for up to 2 s, so bottom must lie below the
		// value read mid-drag.
		host.Wait(2);
		float bottom = PlateY();
		Assert.True(bottom < dragged);
		// the chapter's last stage and the next-chapter button are in view there
		Assert.InRange(UICamera.WorldToScreen(host.Find("INDEX:13/1-14").transform.position).y, 0, 1280);
		Assert.InRange(UICamera.WorldToScreen(host.Find("NextChapterButton").transform.position).y, 0, 1280);

		// further down it holds
		host.Press(360, 900);
		host.Drag(360, 600);
		host.Release(360, 600);
		host.Wait(1);
		Assert.Equal(bottom, PlateY());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DailyBonusIsGivenOnceADay()
	{
		GameHost host = GameTestHost.Start("daily-bonus");
		host.Wait(3);
		GameTestHost.IntroToMap(host);
		// IntroToMap is used without Map, so the bonus popup is still open and can be read before
		// it is taken.
		DailyBonusPopup popup = Object.FindObjectOfType<DailyBonusPopup>();
		Assert.Equal("event_coin", popup.dayRewardObjects[0].nameLabel.text);
		int coins = UserDataManager.Instance.money;

		GameTestHost.TakeDailyBonus(host);
		Assert.Equal(coins + 50, UserDataManager.Instance.money);	// daily-table phase 0, day 1
		Assert.False(UserDataManager.Instance.canDailyBonusGet);
		Assert.Null(Object.FindObjectOfType<DailyBonusPopup>());

		// the map opens again the same day: no second bonus
		Assert.True(host.Click("BackChapterButton"));
		host.Wait(4);
		Assert.Null(Object.FindObjectOfType<DailyBonusPopup>());
		Assert.Equal(coins + 50, UserDataManager.Instance.money);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ReviewPromptShowsWhenTheMarkerReachesItsStage()
	{
		GameHost host = Map("review");
		// back from a won stage 1-5: the marker walks on to 1-6, where stage-event-table asks for a review
		GameManager.Instance.clearedStatus = EGameClearedStatus.ClearedNormal;
		GameDataManager.Instance.SaveStageNumber(5, true);
		Assert.True(host.Click("BackChapterButton"));
		host.Wait(5);
		Assert.NotNull(Object.FindObjectOfType<ReviewPopup>());
		Assert.False(UserDataManager.Instance.isNotShowReview());

		// OK stores the do-not-show flag, and only after that does the start popup of the marker's
		// stage open (mapData index 5, stage 1-6).
		Assert.True(host.Click("OkButton"));
		host.Wait(2);
		Assert.True(UserDataManager.Instance.isNotShowReview());
		Assert.Null(Object.FindObjectOfType<ReviewPopup>());
		// then the stage the marker reached opens
		Assert.Equal(5, GameManager.mapData.GetIndex());
		Assert.NotNull(Object.FindObjectOfType<GameStartPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void InvitePopupOpensAtMapStartOnceLoggedIn()
	{
		GameHost host = Map("auto-invite");
		Assert.Null(Object.FindObjectOfType<InviteFriendsPopup>());
		// The login happens on the map itself, so the invite popup can only show at the next map
		// start, which the BackChapterButton reload provides.
		Assert.True(host.Click("FacebookButton"));
		host.Wait(3);
		Assert.True(FBManager.sharedManager.IsLogin());

		Assert.True(host.Click("BackChapterButton"));
		host.Wait(4);
		Assert.NotNull(Object.FindObjectOfType<InviteFriendsPopup>());
		Assert.False(UserDataManager.Instance.canShowInviteFriendsPopup);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StoryBookReplaysAReachedStory()
	{
		// Only chapterEnd is set: stage 14 reached is enough to unlock chapter 2's story, and the
		// ticket is not needed.
		GameHost host = Map("story-book", chapterEnd: true);
		Assert.True(host.Click("StoryBookButton"));
		host.Wait(1);
		// stage-event-table row 2: chapter 2's story, reached at stage 14
		StoryBookItem item = Object.FindObjectOfType<StoryBookItem>();
		Assert.Equal("mirror_story 2", item.labelTitle.text);

		Assert.True(host.Click("StoryBookItem(Clone)"));
		host.Wait(5);
		MirrorStoryPanel panel = Object.FindObjectOfType<MirrorStoryPanel>();
		Assert.Equal("story_chapter_2", panel.labels[0].text);
		Assert.True(panel.nextButton.gameObject.activeInHierarchy);
		// Next on this page hides the story panel and returns to the book, which must still be
		// open.
		Assert.True(host.Click("NextButton"));
		host.Wait(2);
		Assert.False(panel.gameObject.activeSelf);
		Assert.NotNull(Object.FindObjectOfType<StoryBookPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LockedStoryDoesNotPlay()
	{
		// Without chapterEnd the save is at its start, so the first book entry is locked and
		// tapping it leaves the mirror object hidden.
		GameHost host = Map("story-locked");
		Assert.True(host.Click("StoryBookButton"));
		host.Wait(1);
		StoryBookItem item = Object.FindObjectOfType<StoryBookItem>();
		Assert.True(item.lockedObject.activeSelf);

		Assert.True(host.Click("StoryBookItem(Clone)"));
		host.Wait(2);
		Assert.False(Object.FindObjectOfType<StoryBookPopup>().mirrorStoryPanel.mirrorObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AchievementRewardIsClaimedOnceAndTheRowMovesOn()
	{
		GameHost host = Map("achievements");
		// the daily bonus counted one login; four more days make the first login step (5, 50 coins)
		AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_LOGIN, 4);
		int coins = UserDataManager.Instance.money;
		Assert.True(host.Click("OptionButton"));
		Assert.True(host.Click("AchievementButton"));
		host.Wait(1);
		AchievementPopup popup = Object.FindObjectOfType<AchievementPopup>();
		Assert.Equal("0/36", popup.labelClearStatus.text);

		Assert.True(host.Click("RewardButton"));
		host.Wait(2);
		Assert.Equal(coins + 50, UserDataManager.Instance.money);
		Assert.True(AchievementExManager.sharedManager.isAcceptRewardAchievement(27));
		Assert.Equal("1/36", popup.labelClearStatus.text);
		// the row shows the next login step (20), not cleared: no reward button any more
		Assert.Null(host.Find("RewardButton"));
		Assert.Contains("\"5/20\"", host.Dump("AchievementPopup"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OptionsSaveSoundAndPushAndShowTipsAndCredits()
	{
		GameHost host = Map("options");
		Assert.True(host.Click("OptionButton"));
		Assert.True(host.Click("SettingButton"));
		host.Wait(1);
		OptionPopup popup = Object.FindObjectOfType<OptionPopup>();
		// Each toggle writes its saved value at once, so loadValue reads false right away without
		// a wait, and a second Sfx click turns it back to true.
		Assert.True(host.Click("SfxButton"));
		Assert.True(host.Click("BgmButton"));
		Assert.True(host.Click("PushButton"));
		Assert.Equal("option_icon_6", popup.sfxIconSprite.spriteName);
		Assert.Equal("option_icon_6", popup.bgmIconSprite.spriteName);
		Assert.Equal("option_icon_6", popup.pushIconSprite.spriteName);
		Assert.False(Utility.loadValue<bool>("sfx_on_off"));
		Assert.False(Utility.loadValue<bool>("bgm_on_off"));
		Assert.False(Utility.loadValue<bool>("push_on_off"));
		Assert.True(host.Click("SfxButton"));
		Assert.True(Utility.loadValue<bool>("sfx_on_off"));

		Assert.True(host.Click("CreditButton"));
		Assert.True(popup.creditObject.activeSelf);
		Assert.True(host.Click("CreditCloseButton"));
		Assert.False(popup.creditObject.activeSelf);

		// three tips: the second press shows the last one, the third closes
		Assert.True(host.Click("TipButton"));
		host.Wait(1);
		OptionTipPopup tips = Object.FindObjectOfType<OptionTipPopup>();
		// With three tips, the first OK shows tip_2 and the second shows the last tip with its
		// closing label, so the third OK closes the popup.
		Assert.True(host.Click("OptionTipPopup/PopupObject/OkButton"));
		Assert.Equal("tip_2", tips.currentTipTexture.mainTexture.name);
		Assert.True(host.Click("OptionTipPopup/PopupObject/OkButton"));
		Assert.Equal("Got it!", tips.buttonLabel.text);
		Assert.True(host.Click("OptionTipPopup/PopupObject/OkButton"));
		host.Wait(1);
		Assert.Null(Object.FindObjectOfType<OptionTipPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LeaderboardListsPlayersAndOpensThePlayGamesBoard()
	{
		GameHost host = Map("leaderboard");
		Assert.True(host.Click("OptionButton"));
		Assert.True(host.Click("LeaderboardButton"));
		host.Wait(1);
		RankItemCell row = Object.FindObjectOfType<RankItemCell>();
		Assert.Equal("1", row.labelRank.text);
		Assert.Equal("Player", row.labelName.text);

		// The cast assumes Social.Active is a PlayGamesPlatform and throws otherwise; the local UI
		// counter is compared before and after the button.
		var playGames = (GooglePlayGames.PlayGamesPlatform)Social.Active;
		int shown = playGames.local.leaderboardUIShown;
		Assert.True(host.Click("OptionLeaderBoardPopup/PopupObject/GameCenterButton"));
		Assert.Equal(shown + 1, playGames.local.leaderboardUIShown);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RouletteButtonCountsDownAndOpensThePanel()
	{
		GameHost host = Map("roulette");
		RouletteButton button = Object.FindObjectOfType<RouletteButton>();
		Assert.False(button.labelTime.gameObject.activeSelf);	// never spun: no countdown

		// a spin an hour ago, as the server's profile reports it
		UserDataManager.Instance.lastRouletteTime = Singleton<ServerTimeManager>.Instance.serverTime - 3600;
		host.Wait(1);
		Assert.True(button.labelTime.gameObject.activeSelf);
		Assert.StartsWith("22:59:", button.labelTime.text);

		Assert.True(host.Click("RouletteButton"));
		Assert.True(button.roulettePanel.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SurveyBeforeStageFiftyOnlyExplains()
	{
		GameHost host = Map("survey");
		// A fresh save is far below stage 50, so the survey button only opens an alert whose
		// message names 50.
		Assert.True(host.Click("SurveyButton"));
		host.Wait(1);
		GameAlertPopup alert = Object.FindObjectOfType<GameAlertPopup>();
		Assert.NotNull(alert);
		Assert.Contains("50", alert.labelMessage.text);
		Assert.Empty(Engine.Exceptions);
	}
}

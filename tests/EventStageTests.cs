using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The event from the map: its button opens the event map with its stages and 60 h clock, an event
/// stage is played on the board, each win moves the event on, and the last one grants the reward.
/// </summary>
[Collection("game")]
public class EventStageTests
{
	[Fact]
	public void EventStagesRunOnTheirClockAndClearingThemGrantsTheReward()
	{
		GameHost host = GameTestHost.Start("event");
		GameDataManager.Instance.SaveStageNumber(6, true);
		host.Wait(3);
		GameTestHost.IntroToMap(host);
		GameTestHost.TakeDailyBonus(host);
		// The event opens once a ticket is unlocked.
		ProcessSaveManager.sharedManager.setTicketUnlocked(0);
		Assert.True(host.Click("EventButton"));
		host.Wait(2);
		Assert.StartsWith("59 : 59 : 5", host.Find("untilTimeLabel").GetComponent<UILabel>().text);
		Assert.Contains("\"5\"", host.Dump("Stage5"));
		EventStageManager events = Singleton<EventStageManager>.Instance;

		// Stage 1 plays map row 0 on the board: one match meets its goal.
		Assert.True(host.Click("Stage1"));
		host.Wait(1);
		Assert.Equal(EStageType.EventStage, GameManager.mapData.getStageType());
		Assert.True(host.Click("GameStartPopup(Clone)/PopupObject/StartButton"));
		UnityEngine.Random.InitState(1);
		for (int i = 0; i < 600 && (Engine.LoadedScene != "game" || GameManager.Instance.gameStatus != EGameStatus.Appearing); i++)
			host.Step();
		for (int i = 0; i < 600 && GameManager.Instance.gameStatus != EGameStatus.Stopped; i++)
			host.Step();
		BoardTestKit.Drag(host, 2, 0, 2, 1);
		GameTestHost.WaitFor(host, "ResultPopup(Clone)");
		Assert.Equal(2, events.CUR_STAGE);
		// An event stage leaves the normal map's place as it was.
		Assert.Equal(6, GameDataManager.Instance.LastPlayedStageNumber);
		Assert.True(host.Click("CloseButton"));
		host.Wait(4);
		// Back on the map, the plate moves on from the last played row and opens its start popup.
		Assert.True(host.Click("GameStartPopup(Clone)/PopupObject/CloseButton"));
		host.Wait(2);

		// Stages 2 to 5 are readied from the event map the same way and won through the game's decision (goal and score met).
		for (int stage = 2; stage <= 5; stage++)
		{
			if (host.Find("Stage" + stage) == null)
				Assert.True(host.Click("EventButton"));
			host.Wait(2);
			Assert.True(host.Click("Stage" + stage));
			host.Wait(1);
			GameManager.Instance.clearGameManagerListenerList();
			GameManager.Instance.startGame();
			foreach (GameMissionChecker mission in GameManager.Instance.allMissionCheckers)
				mission.currentCount = mission.maxCount;
			GameManager.Instance.addScore(GameManager.mapData.getScoreLimit(1));
			GameManager.Instance.endMoveAction();
			Assert.Equal(stage + 1, events.CUR_STAGE);
			Assert.True(host.Click("GameStartPopup(Clone)/PopupObject/CloseButton"));
			host.Wait(2);
		}
		Assert.True(events.IS_ALL_STAGE_CLEAR);
		Assert.Equal(1, events.CLEAR_COUNT);

		// Opened again, the event map walks its marker to the reward and the clear popup grants it.
		int coins = UserDataManager.Instance.money;
		Assert.True(host.Click("EventButton"));
		host.Wait(3);
		Assert.True(host.Click("EventStageClearPopup(Clone)/PopupObject/GetBtn"));
		// a second tap while the popup closes pays nothing more
		host.Click("EventStageClearPopup(Clone)/PopupObject/GetBtn");
		host.Wait(3);
		Assert.Equal(coins + 300, UserDataManager.Instance.money);
		Assert.Empty(Engine.Exceptions);
	}
}

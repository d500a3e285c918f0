using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Losing a stage: the continue offer after the time runs out (its purchase answered unpaid), giving
/// up to the fail result and the map; the pause popup's resume, quit and retry; the failures the
/// start popup counts for its item recommendation.
/// </summary>
[Collection("game")]
public class LoseTests
{
	// From the start on a save where chapter 1 is open, the map's stage button and the start popup's
	// start button open the stage (the daily bonus at map start is taken first).
	static GameHost Play(string name, string stageButton)
	{
		GameHost host = GameTestHost.Start(name);
		host.Wait(3);
		GameDataManager.Instance.SaveStageNumber(14, true);
		GameTestHost.IntroToMap(host);
		GameTestHost.TakeDailyBonus(host);
		Assert.True(host.Click(stageButton));
		host.Wait(2);
		GameTestHost.StartFromPopup(host, 4);
		return host;
	}

	static int Failures(int stageIndex)
	{
		TrackerStageData data = SceneSingleton<DataTracker>.Instance.GetStageTrackingData(stageIndex);
		return data == null ? 0 : data.cur_fail_cnt;
	}

	[Fact]
	public void TimeOutOffersContinueUnpaidThenGiveUpFailsToMap()
	{
		// 1-6: 60 s, no move limit; a continue is offered from index 5 on
		GameHost host = Play("timeout", "INDEX:5/1-6");
		host.Wait(62);
		BuyMoreChancePopup offer = Object.FindObjectOfType<BuyMoreChancePopup>();
		Assert.NotNull(offer);
		Assert.Contains("\"etc_more_time\"", host.Dump("BuyMoreChancePopup(Clone)"));

		// the store answers unpaid: nothing is bought, no time is added, the offer stays open
		Assert.True(host.Click("BuyButton"));
		host.Wait(1);
		Assert.False(offer.isItemBought);
		Assert.Equal(0f, GameManager.Instance.getTimer());
		Assert.NotNull(Object.FindObjectOfType<BuyMoreChancePopup>());

		// giving up: the fail result
		Assert.True(host.Click("CloseButton"));
		host.Wait(8);
		Assert.Equal(EGameEndingStatus.Failed, GameManager.Instance.endingStatus);
		Assert.NotNull(Object.FindObjectOfType<ResultPopup>());
		Assert.Contains("failed_score", host.Dump("ResultPopup(Clone)"));
		Assert.Equal(1, Failures(5));

		Assert.True(host.Click("CloseButton"));
		host.Wait(4);
		Assert.Equal("map new", Engine.LoadedScene);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PauseResumedOpensAgainAndQuitLeavesTheStageAsAFailure()
	{
		GameHost host = Play("quit", "INDEX:5/1-6");
		Assert.True(host.Click("PauseButton"));
		host.Wait(1);
		Assert.True(host.Click("OutGamePopup/PopupObject/CloseButton"));
		host.Wait(1);
		Assert.Null(Object.FindObjectOfType<OutGamePopup>());
		Assert.True(host.Click("PauseButton"));
		host.Wait(1);
		Assert.True(host.Click("OutGamePopup/PopupObject/OkButton"));
		host.Wait(4);
		Assert.Equal("map new", Engine.LoadedScene);
		Assert.Equal(1, Failures(5));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FifthFailureRetriedShowsTheItemRecommendation()
	{
		// 1-5 lists its recommended item (2, the M6) among its pre-game items; four failures are on record
		GameHost host = Play("recommend", "INDEX:4/1-5");
		for (int i = 0; i < 4; i++)
			SceneSingleton<DataTracker>.Instance.StageFail(4);

		Assert.True(host.Click("PauseButton"));
		host.Wait(1);
		Assert.True(host.Click("RetryButton"));
		host.Wait(2);
		Assert.Equal(5, Failures(4));
		Assert.NotNull(Object.FindObjectOfType<GameStartPopup>());
		ItemRecommandComponent recommend = Object.FindObjectOfType<ItemRecommandComponent>();
		Assert.NotNull(recommend);
		Assert.True(recommend.visible);

		// the start popup's start button plays the stage again from its start
		GameTestHost.StartFromPopup(host, 4);
		Assert.Equal(0, GameManager.Instance.getMoveCount());
		Assert.Empty(Engine.Exceptions);
	}
}

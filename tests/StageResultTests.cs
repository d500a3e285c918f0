using Host;
using UnityEngine;
using Xunit;

/// <summary>The end of a stage: won when its goal is met, lost when its moves run out (BoardTestKit.PlayStage).</summary>
[Collection("game")]
public class StageResultTests
{
	// 1-1: the first match meets the 60-point goal; the 9 moves left turn into bombs that go off, the
	// result popup shows the score, three stars and the coins; collected, Next goes to the map with 1-2
	// open, and the stage's clear and score are saved.
	[Fact]
	public void GoalMetEndsInResultPopupAndOpensNextStage()
	{
		GameHost host = BoardTestKit.PlayStage("win", 0, 1);
		int coins = UserDataManager.Instance.money;

		BoardTestKit.Drag(host, 2, 0, 2, 1);
		for (int i = 0; i < 300 && GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded; i++)
			host.Step();
		Assert.Equal(300, GameManager.Instance.getScore());

		GameObject popup = GameTestHost.WaitFor(host, "ResultPopup(Clone)");
		Assert.NotNull(popup);
		int score = GameManager.Instance.getScore();
		Assert.True(score > 1200, "the rest moves' bombs score " + score);
		host.Wait(2);
		ResultPopup result = popup.GetComponent<ResultPopup>();
		Assert.Equal(score.ToString(), result.successScoreLabel.text);
		Assert.Equal("+10", result.moneyLabel.text);
		Assert.Equal(3, GameManager.mapData.starCount(score));
		foreach (UISprite star in result.starSprites)
			Assert.Equal(1f, star.alpha);
		Assert.Equal(1, GameDataManager.Instance.MaxReachedStageNumber);
		Assert.Equal(score, UserDataManager.Instance.maxScore(0));

		Assert.True(host.Click("CollectButton"));
		host.Wait(3);
		Assert.Equal(coins + 10, UserDataManager.Instance.money);
		Assert.True(host.Click("NextButton"));
		host.Wait(4);

		Assert.Equal("map new", Engine.LoadedScene);
		Assert.Matches(@"Icon \(\d+,\d+\) \[map_icon_score\]", host.Dump("INDEX:1/1-2"));
		Assert.Matches(@"Icon \(\d+,\d+\) \[map_icon_lock\]", host.Dump("INDEX:2/1-3"));
		Assert.Empty(Engine.Exceptions);
	}

	// 1-1 won and closed before collecting: Close pays the coins; a second tap while the scene fades
	// out pays nothing more.
	[Fact]
	public void CloseTappedTwicePaysTheCoinsOnce()
	{
		GameHost host = BoardTestKit.PlayStage("close-twice", 0, 1);
		BoardTestKit.Drag(host, 2, 0, 2, 1);
		Assert.NotNull(GameTestHost.WaitFor(host, "ResultPopup(Clone)"));
		host.Wait(2);
		int coins = UserDataManager.Instance.money;

		Assert.True(host.Click("CloseButton"));
		Assert.True(host.Click("CloseButton"));
		host.Wait(4);

		Assert.Equal("map new", Engine.LoadedScene);
		Assert.Equal(coins + 10, UserDataManager.Instance.money);
		Assert.Empty(Engine.Exceptions);
	}

	// 1-2 has two moves: the swap that makes the M4 and its shot. Then the moves are out with the goal
	// far off: the stage is lost, the fail result shows the score, and nothing is saved as cleared.
	[Fact]
	public void MovesOutLosesStage()
	{
		GameHost host = BoardTestKit.PlayStage("lose", 1, 1);

		BoardTestKit.Drag(host, 2, 0, 2, 1);
		BoardTestKit.StepUntilStill(host);
		Assert.Equal(EGameEndingStatus.NotEnded, GameManager.Instance.endingStatus);
		Vector2 bomb = BoardTestKit.Screen(2, 0);
		host.Press(bomb.x, bomb.y);
		host.Release(bomb.x, bomb.y);
		BoardTestKit.StepUntilStill(host);

		Assert.Equal(EGameEndingStatus.Failed, GameManager.Instance.endingStatus);
		Assert.Equal(2, GameManager.Instance.getMoveCount());
		Assert.Equal("0", host.Find("limitLabel").GetComponent<UILabel>().text);
		GameObject popup = GameTestHost.WaitFor(host, "ResultPopup(Clone)");
		Assert.NotNull(popup);
		int score = GameManager.Instance.getScore();
		ResultPopup result = popup.GetComponent<ResultPopup>();
		Assert.Equal(score.ToString(), result.failScoreLabel.text);
		Assert.False(result.successObject.activeSelf);
		Assert.Equal(1, GameDataManager.Instance.MaxReachedStageNumber);
		Assert.Equal(0, UserDataManager.Instance.maxScore(1));

		Assert.True(host.Click("CloseButton"));
		host.Wait(4);
		Assert.Equal("map new", Engine.LoadedScene);
		Assert.Matches(@"Icon \(\d+,\d+\) \[map_icon_lock\]", host.Dump("INDEX:2/1-3"));
		Assert.Empty(Engine.Exceptions);
	}
}

using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial stage 1-4 (mapdata index 3, tutorial-table map_id 3): a dialogue, then a
/// bomb-making step that holds the board to one swap, (2,1) down onto (2,0), on the board of 1-1.
/// </summary>
[Collection("game")]
public class TutorialTests
{
	static string Colors()
	{
		return string.Join(" ", Object.FindObjectsOfType<Tile>().Where(t => t.gameObject.activeInHierarchy).OrderBy(t => t.col * 10 + t.row).Select(t => (int)t.getTileColor()));
	}

	[Fact]
	public void TutorialStageShowsItsLayersAndAllowsOnlyTheTaughtSwap()
	{
		GameHost host = BoardTestKit.PlayStageInTestMode("tutorial", "INDEX:3/1-4", 4);
		TileTutorialManager tutorial = Object.FindObjectOfType<TileTutorialManager>();
		// the dialogue step pauses the game until its OK
		Assert.Equal(ETutorialStatus.Paused, tutorial.tutorialStatus);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Swap two blocks", host.Dump("Dialogue(Clone)"));
		// the dialogue takes a finger's swap: the board stays still
		BoardTestKit.Drag(host, 1, 4, 2, 4);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.True(host.Click("Dialogue(Clone)/Dialogue/OkButton"));
		host.Wait(1);

		// the bomb-making step: finger and arrow over the taught swap
		Assert.Equal(ETutorialStatus.Processing, tutorial.tutorialStatus);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("2,1", tutorial.holdedTile.name);
		Assert.Equal("2,0", tutorial.targetTile.name);
		Assert.Contains("finger", host.Dump("BombShoot(Clone)"));

		// a swap other than the taught one is refused: the board and the moves stay
		string before = Colors();
		int moves = GameManager.Instance.getMoveCount();
		BoardTestKit.Swap(host, (0, 4), (1, 4));
		Assert.Equal(before, Colors());
		Assert.Equal(moves, GameManager.Instance.getMoveCount());
		Assert.Equal(ETutorialStatus.Processing, tutorial.tutorialStatus);

		// the taught swap clears the bottom row's three reds and ends the tutorial
		BoardTestKit.Swap(host, (2, 1), (2, 0));
		host.Wait(2);
		Assert.NotEqual(before, Colors());
		Assert.NotEqual(moves, GameManager.Instance.getMoveCount());
		Assert.Equal(ETutorialStatus.Completed, tutorial.tutorialStatus);
		Assert.Null(host.Find("BombShoot(Clone)"));
		Assert.Empty(Engine.Exceptions);
	}
}

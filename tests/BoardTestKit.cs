using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The board pieces the tests share: entering a stage from the map, finding a tile and its place
/// on screen, a finger's swap, and waiting for the board to settle.
/// </summary>
public static class BoardTestKit
{
	/// <summary>Starts the game, opens stage 1-(index+1) from the map (earlier stages saved as cleared) and steps frames until the board waits for a touch.</summary>
	public static GameHost PlayStage(string name, int index, int seed)
	{
		GameHost host = GameTestHost.Start(name);
		if (index > 0)
			GameDataManager.Instance.SaveStageNumber(index, true);
		host.Wait(3);
		GameTestHost.IntroToMap(host);
		Assert.True(host.Click("INDEX:" + index + "/1-" + (index + 1)));
		host.Wait(1);
		Assert.True(host.Click("GameStartPopup(Clone)/PopupObject/StartButton"));
		UnityEngine.Random.InitState(seed);
		for (int i = 0; i < 300 && (Engine.LoadedScene != "game" || GameManager.Instance.gameStatus != EGameStatus.Appearing); i++)
			host.Step();
		for (int i = 0; i < 300 && GameManager.Instance.gameStatus != EGameStatus.Stopped; i++)
			host.Step();
		Assert.Equal("game", Engine.LoadedScene);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		return host;
	}

	/// <summary>Intro -> test-version switch -> map -> stage button -> Start: the game, past the opening.</summary>
	public static GameHost PlayStageInTestMode(string test, string stageButton, int seed)
	{
		UnityEngine.Random.InitState(seed);
		GameHost host = GameTestHost.OpenStagePopup(test, stageButton);
		GameTestHost.StartFromPopup(host);
		// a boss opens with its first attack
		for (int i = 0; i < 20 && GameManager.Instance.gameStatus != EGameStatus.Stopped; i++)
			host.Wait(0.5f);
		Assert.True(GameManager.Instance.gameStatus == EGameStatus.Stopped, GameManager.Instance.gameStatus + " " + string.Join("\n", Engine.Exceptions));
		return host;
	}

	/// <summary>The board's tile at the cell; null where it has none.</summary>
	public static Tile TileAt(int row, int col)
	{
		return Object.FindObjectOfType<TileManager>().getTile(row, col);
	}

	public static Vector2 Screen(Tile t)
	{
		return UICamera.WorldToScreen(t.transform.position);
	}

	public static Vector2 Screen(int row, int col)
	{
		return Screen(TileAt(row, col));
	}

	public static int CountTiles(ETileType type)
	{
		return Object.FindObjectsOfType<Tile>().Count(t => t.gameObject.activeInHierarchy && t.getTileType() == type);
	}

	/// <summary>A finger's slide: press at from, drag halfway and on to to, lift there.</summary>
	public static void Slide(GameHost host, Vector2 from, Vector2 to)
	{
		host.Press(from.x, from.y);
		host.Drag((from.x + to.x) / 2, (from.y + to.y) / 2);
		host.Drag(to.x, to.y);
		host.Release(to.x, to.y);
	}

	/// <summary>Drags the tile at (r,c) one cell (72 px) toward a neighbour as a finger does; the board is left moving.</summary>
	public static void Drag(GameHost host, int row, int col, int toRow, int toCol)
	{
		Vector2 from = Screen(row, col);
		Slide(host, from, from + new Vector2((toRow - row) * 72, (toCol - col) * 72));
	}

	/// <summary>A finger's swap: press on the tile, drag onto its neighbour, lift; then the board settles.</summary>
	public static void Swap(GameHost host, (int, int) from, (int, int) to)
	{
		Slide(host, Screen(from.Item1, from.Item2), Screen(to.Item1, to.Item2));
		Settle(host);
	}

	/// <summary>Waits (half seconds, after a first second) until the board has stopped or the game has ended, at most 21 s.</summary>
	public static void Settle(GameHost host)
	{
		host.Wait(1);
		for (int i = 0; i < 40 && GameManager.Instance.gameStatus != EGameStatus.Stopped && GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded; i++)
			host.Wait(0.5f);
	}

	/// <summary>Steps single frames until the board is still again (or the game has ended): at the first still frame, at most 600 frames.</summary>
	public static void StepUntilStill(GameHost host)
	{
		for (int i = 0; i < 600; i++)
		{
			host.Step();
			if (GameManager.Instance.gameStatus == EGameStatus.Stopped || GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded)
				return;
		}
	}
}

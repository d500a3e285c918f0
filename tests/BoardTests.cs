using System;
using System.Collections.Generic;
using System.Text;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the known boards of mapdata-table.xml (1-1 three in a row, 1-2 four or five, 1-3 an L)
/// from the map as a player's taps do: the stage button, the start popup's StartButton, then
/// touches on the board (BoardTestKit.PlayStage, Drag).
/// </summary>
[Collection("game")]
public class BoardTests
{
	/// <summary>The colour digits of the board, top line first, as the layout strings are written ('M' metal, '?' other).</summary>
	static string Colours(int size)
	{
		var text = new StringBuilder();
		for (int c = size - 1; c >= 0; c--)
			for (int r = 0; r < size; r++)
			{
				Tile t = BoardTestKit.TileAt(r, c);
				if (t == null)
					text.Append('_');
				else if (t.getTileType() == ETileType.Metal)
					text.Append('M');
				else if (t.getTileType() == ETileType.Normal && (int)t.getTileColor() >= 0 && (int)t.getTileColor() <= 7)
					text.Append((int)t.getTileColor());
				else
					text.Append('?');
			}
		return text.ToString();
	}

	static string Label(GameHost host, string name)
	{
		return host.Find(name).GetComponent<UILabel>().text;
	}

	static List<Tile> Bombs()
	{
		var list = new List<Tile>();
		foreach (Tile t in UnityEngine.Object.FindObjectsOfType<Tile>())
			if (t.isTileBombCanShoot(true) && BoardTestKit.TileAt(t.getRow(), t.getCol()) == t)
				list.Add(t);
		return list;
	}

	/// <summary>Steps until the board is still; the cells whose tiles were removed on the way.</summary>
	static HashSet<(int, int)> StepRecordingRemoved(GameHost host)
	{
		TileManager tiles = UnityEngine.Object.FindObjectOfType<TileManager>();
		var removed = new HashSet<(int, int)>();
		for (int i = 0; i < 600; i++)
		{
			host.Step();
			for (int r = 0; r < 5; r++)
				for (int c = 0; c < 5; c++)
					if ((int)tiles.tileStatus(r, c) > 0)
						removed.Add((r, c));
			if (i > 5 && GameManager.Instance.gameStatus == EGameStatus.Stopped)
				break;
		}
		return removed;
	}

	// 1-3: the layout's colours and its metal block, the grid behind the cells, the goal and the moves on screen.
	[Fact]
	public void StageRowSetsUpBoardGoalAndMoves()
	{
		GameHost host = BoardTestKit.PlayStage("board-setup", 2, 1);

		Assert.Equal("441023020340420310024044M", Colours(5));
		Assert.False(BoardTestKit.TileAt(4, 0).isTileCanBeMoveDown);
		string board = host.Dump("TileBoard");
		Assert.Contains("GRID_0,0 (216,496) [grid_bg_2]", board);
		Assert.Contains("GRID_4,4 (504,784)", board);
		Assert.Contains("GRID_5,5 (576,856) [grid_edge]", board);
		Assert.Equal("10", Label(host, "limitLabel"));
		Assert.Equal("Stage 3", Label(host, "stageLabel"));
		Assert.Contains("0 / 100000", host.Dump("Target_OverScore"));
		Assert.Empty(Engine.Exceptions);
	}

	// 1-1: (2,0) up to (2,1) lines up three reds on the bottom row: they go for 60, the columns fall
	// and refill, and (seed 1) the refill lines up more that score again in later phases.
	[Fact]
	public void SwapLiningUpThreeClearsScoresRefillsAndCascades()
	{
		GameHost host = BoardTestKit.PlayStage("swap", 0, 1);
		GameManager game = GameManager.Instance;

		BoardTestKit.Drag(host, 2, 0, 2, 1);
		var scores = new List<int>();
		int maxPhase = 0;
		for (int i = 0; i < 300 && game.endingStatus == EGameEndingStatus.NotEnded; i++)
		{
			host.Step();
			if (scores.Count == 0 || scores[scores.Count - 1] != game.getScore())
				scores.Add(game.getScore());
			maxPhase = Math.Max(maxPhase, game.phaseCount);
		}

		Assert.Equal(new List<int> { 0, 60, 120, 180, 300 }, scores);
		Assert.True(maxPhase >= 2);
		string colours = Colours(5);
		Assert.DoesNotContain("_", colours);
		Assert.DoesNotContain("?", colours);
		Assert.NotEqual("4020040321030333303100120", colours);
		Assert.Empty(Engine.Exceptions);
	}

	// The harmless mistake: 1-1's (0,0) up to (0,1) lines nothing up, so both tiles go back and no move is spent.
	[Fact]
	public void SwapWithoutMatchRollsBack()
	{
		GameHost host = BoardTestKit.PlayStage("no-match", 0, 1);

		BoardTestKit.Drag(host, 0, 0, 0, 1);
		Assert.Equal(EGameStatus.Moving, GameManager.Instance.gameStatus);
		BoardTestKit.StepUntilStill(host);

		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.Equal("4020040321030333303100120", Colours(5));
		Assert.Equal("0,0", BoardTestKit.TileAt(0, 0).name);
		Assert.Equal(0, GameManager.Instance.getMoveCount());
		Assert.Equal(0, GameManager.Instance.getScore());
		Assert.Equal("10", Label(host, "limitLabel"));
		Assert.Empty(Engine.Exceptions);
	}

	// The harmless mistake: a drag from 1-3's metal block at (4,0) moves nothing.
	[Fact]
	public void DragFromBlockedCellMovesNothing()
	{
		GameHost host = BoardTestKit.PlayStage("blocked", 2, 1);

		BoardTestKit.Drag(host, 4, 0, 4, 1);
		host.Wait(1);

		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.Equal("441023020340420310024044M", Colours(5));
		Assert.Equal(0, GameManager.Instance.getMoveCount());
		Assert.Empty(Engine.Exceptions);
	}

	// Left alone for 2.7 s, 1-1 marks the tiles of a swap that lines up three with the hint effect.
	[Fact]
	public void IdleBoardShowsHint()
	{
		GameHost host = BoardTestKit.PlayStage("hint", 0, 1);
		Assert.DoesNotContain("hintEffect(Clone)", host.Dump("GameSceneEffectManager"));

		host.Wait(3);

		string effects = host.Dump("GameSceneEffectManager");
		Assert.Contains("hintEffect(Clone)", effects);
		// the only swaps on 1-1 that line up three move a tile of its bottom two lines
		// each mark sits on a tile (the effect layer and the board share the centre); they are one colour
		var colours = new HashSet<ETileColor>();
		foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(effects, @"hintEffect\(Clone\) \((\d+),(\d+)\)"))
		{
			int x = int.Parse(m.Groups[1].Value) - 216, y = int.Parse(m.Groups[2].Value) - 496;
			Assert.True(x % 72 == 0 && y % 72 == 0);
			colours.Add(BoardTestKit.TileAt(x / 72, y / 72).getTileColor());
		}
		Assert.Single(colours);
	}

	// 1-3 (seed 33): after the L's M6 is shot the refilled board has no swap left, so it is shuffled:
	// the same tiles in new places, with a swap that lines up three again.
	[Fact]
	public void BoardWithNoMoveLeftIsShuffled()
	{
		GameHost host = BoardTestKit.PlayStage("shuffle", 2, 33);
		BoardTestKit.Drag(host, 1, 0, 1, 1);
		BoardTestKit.StepUntilStill(host);
		Vector2 at = BoardTestKit.Screen(1, 1);
		host.Press(at.x, at.y);
		host.Release(at.x, at.y);

		string before = null;
		for (int i = 0; i < 300 && before == null; i++)
		{
			host.Step();
			if (GameManager.Instance.gameStatus == EGameStatus.Shuffling)
				before = Colours(5);
		}
		Assert.NotNull(before);
		TileManager tiles = UnityEngine.Object.FindObjectOfType<TileManager>();
		Assert.Empty(tiles.tilesCanBeMatched(false));
		BoardTestKit.StepUntilStill(host);

		string after = Colours(5);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.NotEqual(before, after);
		char[] a = before.ToCharArray(), b = after.ToCharArray();
		Array.Sort(a);
		Array.Sort(b);
		Assert.Equal(new string(a), new string(b));
		Assert.NotEmpty(tiles.tilesCanBeMatched(false));
		Assert.Empty(Engine.Exceptions);
	}

	// 1-2 (seed 1): four reds in a row leave an M4 bomb at (2,0); the ready bomb of the layout has
	// fallen from (3,2) to (3,1). Pressed, the M4 shows the crosshair one cell above the finger, on
	// (2,1); released, the blast around (2,1) takes (3,1), and that bomb goes off too.
	[Fact]
	public void FourInARowMakesM4WhoseBlastSetsOffTheBombBeside()
	{
		GameHost host = BoardTestKit.PlayStage("m4", 1, 1);
		BoardTestKit.Drag(host, 2, 0, 2, 1);
		BoardTestKit.StepUntilStill(host);

		Tile m4 = BoardTestKit.TileAt(2, 0);
		Tile ready = BoardTestKit.TileAt(3, 1);
		Assert.Equal(ETileType.Bomb_M4, m4.getTileType());
		Assert.Equal(ETileType.Bomb_M4, ready.getTileType());
		Assert.Equal(1, GameManager.Instance.getMoveCount());
		int score = GameManager.Instance.getScore();

		Vector2 bomb = BoardTestKit.Screen(2, 0);
		host.Press(bomb.x, bomb.y);
		Assert.Equal(EGameStatus.Aiming, GameManager.Instance.gameStatus);
		Assert.StartsWith("Crosshair(Clone) (360,568)", host.Dump("Crosshair(Clone)"));
		host.Release(bomb.x, bomb.y);
		HashSet<(int, int)> removed = StepRecordingRemoved(host);

		Assert.Contains((2, 1), removed);
		Assert.Contains((3, 1), removed);
		// the ready bomb's own blast around (3,1) reaches (4,1), which the M4's around (2,1) does not
		Assert.Contains((4, 1), removed);
		Assert.True(GameManager.Instance.getScore() > score);
		Assert.Equal(2, GameManager.Instance.getMoveCount());
		Assert.Empty(Engine.Exceptions);
	}

	// 1-2 (seed 1): the finger dragged from the M4 onto (3,0) moves the crosshair onto (3,1), the
	// ready bomb; the shot there sets that bomb off as well.
	[Fact]
	public void CrosshairDraggedOntoABombShootsIt()
	{
		GameHost host = BoardTestKit.PlayStage("aim", 1, 1);
		BoardTestKit.Drag(host, 2, 0, 2, 1);
		BoardTestKit.StepUntilStill(host);
		Assert.Equal(ETileType.Bomb_M4, BoardTestKit.TileAt(3, 1).getTileType());

		Vector2 bomb = BoardTestKit.Screen(2, 0);
		Vector2 finger = BoardTestKit.Screen(3, 0);
		host.Press(bomb.x, bomb.y);
		host.Drag((bomb.x + finger.x) / 2, finger.y);
		host.Drag(finger.x, finger.y);
		Assert.StartsWith("Crosshair(Clone) (432,568)", host.Dump("Crosshair(Clone)"));
		host.Release(finger.x, finger.y);
		HashSet<(int, int)> removed = StepRecordingRemoved(host);

		Assert.Contains((3, 1), removed);
		// around (3,1) twice over: the M4's blast and the hit bomb's own
		Assert.Contains((4, 1), removed);
		Assert.Contains((3, 2), removed);
		Assert.Equal(2, GameManager.Instance.getMoveCount());
		Assert.Empty(Engine.Exceptions);
	}

	// 1-2 (seed 1): five yellows on the top row leave an M5 at (2,4), where the swap put the yellow.
	// Aimed one cell down, at (2,3), its shot takes every tile of that tile's colour.
	[Fact]
	public void FiveInARowMakesM5ThatClearsAColour()
	{
		GameHost host = BoardTestKit.PlayStage("m5", 1, 1);
		BoardTestKit.Drag(host, 2, 4, 2, 3);
		BoardTestKit.StepUntilStill(host);

		Assert.Equal(ETileType.Bomb_M5, BoardTestKit.TileAt(2, 4).getTileType());
		ETileColor colour = BoardTestKit.TileAt(2, 3).getTileColor();
		var sameColour = new List<(int, int)>();
		for (int r = 0; r < 5; r++)
			for (int c = 0; c < 5; c++)
				if (BoardTestKit.TileAt(r, c).getTileType() == ETileType.Normal && BoardTestKit.TileAt(r, c).getTileColor() == colour)
					sameColour.Add((r, c));
		Assert.True(sameColour.Count >= 3);

		Vector2 bomb = BoardTestKit.Screen(2, 4);
		Vector2 finger = BoardTestKit.Screen(2, 2);
		host.Press(bomb.x, bomb.y);
		host.Drag(finger.x, (bomb.y + finger.y) / 2);
		host.Drag(finger.x, finger.y);
		host.Release(finger.x, finger.y);
		HashSet<(int, int)> removed = StepRecordingRemoved(host);

		foreach (var cell in sameColour)
			Assert.Contains(cell, removed);
		Assert.Contains((2, 4), removed);
		Assert.Empty(Engine.Exceptions);
	}

	// 1-3 (seed 2): the L of reds makes an M6 at the crossing (1,1); a tap on it shoots the cell above,
	// which the M6 ignites: it becomes a fired bomb itself before it goes. The shot sets off a cascade
	// of four phases; a combo of 3 puts a 3-combo explosive on the board.
	[Fact]
	public void LShapeMakesM6AtTheCrossing()
	{
		GameHost host = BoardTestKit.PlayStage("m6", 2, 2);
		BoardTestKit.Drag(host, 1, 0, 1, 1);
		BoardTestKit.StepUntilStill(host);

		List<Tile> bombs = Bombs();
		Assert.Single(bombs);
		Assert.Equal(ETileType.Bomb_M6, bombs[0].getTileType());
		Assert.Equal((1, 1), (bombs[0].getRow(), bombs[0].getCol()));
		int score = GameManager.Instance.getScore();

		Vector2 at = BoardTestKit.Screen(1, 1);
		host.Press(at.x, at.y);
		host.Release(at.x, at.y);
		bool ignited = false;
		int maxPhase = 0;
		for (int i = 0; i < 600 && !(i > 5 && GameManager.Instance.gameStatus == EGameStatus.Stopped); i++)
		{
			foreach (Tile t in UnityEngine.Object.FindObjectsOfType<Tile>())
				ignited |= t.ignited;
			host.Step();
			maxPhase = Math.Max(maxPhase, GameManager.Instance.phaseCount);
		}

		Assert.True(ignited);
		Assert.NotEqual(ETileType.Bomb_M6, BoardTestKit.TileAt(1, 1).getTileType());
		Assert.True(GameManager.Instance.getScore() > score);
		Assert.Equal(2, GameManager.Instance.getMoveCount());
		Assert.Equal(4, maxPhase);
		var explosives = new List<ETileType>();
		for (int r = 0; r < 5; r++)
			for (int c = 0; c < 5; c++)
				if (BoardTestKit.TileAt(r, c) != null && BoardTestKit.TileAt(r, c).isTileExplosive)
					explosives.Add(BoardTestKit.TileAt(r, c).getTileType());
		Assert.Equal(new List<ETileType> { ETileType.Explosive_3COMBO }, explosives);
		Assert.Empty(Engine.Exceptions);
	}

	// 1-6 (60 s, seed 33): the win's ending sets off M6 bombs in each other's blasts; one that
	// ends while its blast still runs is not handed out again for the bomb it sets off.
	[Fact]
	public void TimedStageWonThroughAChainOfM6Bombs()
	{
		GameHost host = BoardTestKit.PlayStage("m6-chain", 5, 33);

		BoardTestKit.Drag(host, 3, 1, 4, 1);
		GameTestHost.WaitFor(host, "ResultPopup(Clone)");

		Assert.True(GameManager.Instance.getIsSucceeded(EGameSuccessType.OverScore));
		Assert.Empty(Engine.Exceptions);
	}
}

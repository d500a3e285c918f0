using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Enters a stage as the map's start popup does, and finds and plays swaps on its board.</summary>
public static class ObstacleStage
{
	public static GameHost Enter(string name, int chapter, int level, int seed)
	{
		GameHost host = GameTestHost.Start(name);
		host.Wait(3);
		GameTestHost.IntroToMap(host);
		UnityEngine.Random.InitState(seed);
		GameManager.Instance.readyGame(chapter, level, EGameEntranceType.LatestStageOnMap, false);
		GameManager.Instance.startGame();
		SceneTransformManager.moveScene("game");
		host.Wait(5);
		Assert.Equal("game", Engine.LoadedScene);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		return host;
	}

	static TileManager Board()
	{
		return UnityEngine.Object.FindObjectOfType<TileManager>();
	}

	// A tile a finger may drag into a swap.
	static bool Swappable(Tile t)
	{
		return t != null && t.isTileCanBeMoveDown && t.IsTileCanBeMatched;
	}

	// The colour at (r,c) once a and b are swapped; null where nothing can match.
	static ETileColor? ColorAt(TileManager m, int r, int c, (int, int) a, (int, int) b)
	{
		if ((r, c) == a) (r, c) = b;
		else if ((r, c) == b) (r, c) = a;
		Tile t = m.getTile(r, c);
		if (t == null || !t.IsTileCanBeMatched)
			return null;
		return t.getTileColor();
	}

	// The cells of the runs of three or more through (r,c) after swapping a and b.
	static List<(int, int)> RunsThrough(TileManager m, int r, int c, (int, int) a, (int, int) b)
	{
		var cells = new List<(int, int)>();
		ETileColor? color = ColorAt(m, r, c, a, b);
		if (color == null)
			return cells;
		foreach (var (dr, dc) in new[] { (1, 0), (0, 1) })
		{
			var line = new List<(int, int)> { (r, c) };
			for (int k = 1; ColorAt(m, r + dr * k, c + dc * k, a, b) == color; k++) line.Add((r + dr * k, c + dc * k));
			for (int k = 1; ColorAt(m, r - dr * k, c - dc * k, a, b) == color; k++) line.Add((r - dr * k, c - dc * k));
			if (line.Count >= 3)
				cells.AddRange(line);
		}
		return cells;
	}

	/// <summary>The first swap of two movable, matchable tiles whose match the test accepts; null when none.</summary>
	public static ((int, int), (int, int))? FindSwap(Func<List<(int, int)>, bool> accept)
	{
		TileManager m = Board();
		for (int r = 0; r < GameManager.mapData.getRow(); r++)
			for (int c = 0; c < GameManager.mapData.getCol(); c++)
				foreach (var (dr, dc) in new[] { (1, 0), (0, 1) })
				{
					var a = (r, c);
					var b = (r + dr, c + dc);
					Tile ta = m.getTile(r, c), tb = m.getTile(b.Item1, b.Item2);
					if (!Swappable(ta) || !Swappable(tb) || ta.getTileColor() == tb.getTileColor())
						continue;
					var run = RunsThrough(m, a.Item1, a.Item2, a, b);
					run.AddRange(RunsThrough(m, b.Item1, b.Item2, a, b));
					if (run.Count > 0 && accept(run))
						return (a, b);
				}
		return null;
	}

	public static ((int, int), (int, int))? SwapBeside(int row, int col)
	{
		return FindSwap(run => run.Exists(p => Math.Abs(p.Item1 - row) + Math.Abs(p.Item2 - col) == 1));
	}

	/// <summary>A swap whose match keeps more than two cells away from each of the given cells.</summary>
	public static ((int, int), (int, int))? SwapAway(params (int, int)[] cells)
	{
		return FindSwap(run => run.TrueForAll(p => Array.TrueForAll(cells, q => Math.Abs(p.Item1 - q.Item1) + Math.Abs(p.Item2 - q.Item2) > 2)));
	}

	public static ((int, int), (int, int))? SwapThrough(int row, int col)
	{
		return FindSwap(run => run.Contains((row, col)));
	}

	public static void Play(GameHost host, ((int, int), (int, int))? swap)
	{
		Assert.True(swap.HasValue, "no swap on this board makes the match");
		BoardTestKit.Swap(host, swap.Value.Item1, swap.Value.Item2);
	}
}

/// <summary>
/// The obstacles and board mechanics of chapter 2 (one stage each, see mapdata-table.xml): each test
/// opens its stage, plays a swap that makes a match where the obstacle reacts (beside it, through
/// it, or away from it), and checks the board after.
/// </summary>
[Collection("game")]
public class ObstacleTests
{
	static ETileType TypeAt(int row, int col)
	{
		Tile t = BoardTestKit.TileAt(row, col);
		return t == null ? ETileType.Empty : t.getTileType();
	}

	static int Count(ETileType type)
	{
		int n = 0;
		for (int r = 0; r < GameManager.mapData.getRow(); r++)
			for (int c = 0; c < GameManager.mapData.getCol(); c++)
				if (TypeAt(r, c) == type)
					n++;
		return n;
	}

	// A virus, a crystal, a rock or a stone is broken by a match beside it: the virus and the
	// rocks leave a plain tile, the crystal opens to the wire it held.
	[Theory]
	[InlineData(1, 1, 3, ETileType.Virus, ETileType.Normal)]
	[InlineData(2, 1, 3, ETileType.Crystal, ETileType.Wire)]
	[InlineData(5, 1, 3, ETileType.Rock, ETileType.Normal)]
	[InlineData(5, 5, 3, ETileType.Stone, ETileType.Normal)]
	public void MatchBesideBreaksTheObstacle(int level, int row, int col, ETileType before, ETileType after)
	{
		GameHost host = ObstacleStage.Enter("beside", 2, level, 7);
		Assert.Equal(before, TypeAt(row, col));
		ObstacleStage.Play(host, ObstacleStage.SwapBeside(row, col));
		Assert.Equal(after, TypeAt(row, col));
		Assert.Equal(1, GameManager.Instance.getMoveCount());
		Assert.Empty(Engine.Exceptions);
	}

	// A wire or a bubble is cleared by a match through its tile; eggs matched in a line hatch one
	// step (egg -> lizard egg -> lizard) on the tile the match leaves.
	[Theory]
	[InlineData(3, 2, 3, 1, ETileType.Wire, ETileType.Normal)]
	[InlineData(4, 2, 2, 7, ETileType.Bubble, ETileType.Normal)]
	[InlineData(6, 1, 4, 7, ETileType.Egg, ETileType.EggLizard)]
	[InlineData(6, 1, 2, 7, ETileType.EggLizard, ETileType.Lizard)]
	public void MatchThroughTheTileClearsOrHatchesIt(int level, int row, int col, int seed, ETileType before, ETileType after)
	{
		GameHost host = ObstacleStage.Enter("through", 2, level, seed);
		Assert.Equal(before, TypeAt(row, col));
		int beforeCount = Count(before), afterCount = Count(after);
		ObstacleStage.Play(host, ObstacleStage.SwapThrough(row, col));
		if (after == ETileType.Normal)
		{
			// the cover is gone, the tile under it was matched away
			Assert.True(beforeCount - 1 == Count(before), Board());
		}
		else if (after == ETileType.EggLizard)
		{
			// three eggs matched: one hatches to a lizard egg, the other two go
			Assert.True(beforeCount - 3 == Count(before), Board());
			Assert.True(afterCount + 1 == Count(after), Board());
		}
		else
		{
			// three lizard eggs matched: the lizard hatches and runs off the board with the match
			Assert.True(beforeCount - 3 == Count(before), Board());
			Assert.True(0 == Count(after), Board());
		}
		Assert.Empty(Engine.Exceptions);
	}

	// A wire holds its tile: a drag from it swaps nothing and spends no move.
	[Fact]
	public void DragFromAWireMovesNothing()
	{
		GameHost host = ObstacleStage.Enter("wiredrag", 2, 3, 1);
		Tile wire = BoardTestKit.TileAt(2, 3), right = BoardTestKit.TileAt(2, 4);
		BoardTestKit.Swap(host, (2, 3), (2, 4));
		Assert.Same(wire, BoardTestKit.TileAt(2, 3));
		Assert.Same(right, BoardTestKit.TileAt(2, 4));
		Assert.Equal(ETileType.Wire, wire.getTileType());
		Assert.Equal(0, GameManager.Instance.getMoveCount());
		Assert.Empty(Engine.Exceptions);
	}

	static bool Beside((int, int) p, int row, int col)
	{
		return Math.Abs(p.Item1 - row) + Math.Abs(p.Item2 - col) == 1;
	}

	// A virus spreads after a move that breaks none: the weak virus first, onto a tile beside it.
	[Fact]
	public void WeakVirusSpreadsAfterAMoveThatSparesIt()
	{
		GameHost host = ObstacleStage.Enter("virus", 2, 1, 7);
		Assert.Equal(1, Count(ETileType.WeakVirus));
		ObstacleStage.Play(host, ObstacleStage.SwapAway((1, 3), (5, 3)));
		Assert.Equal(2, Count(ETileType.WeakVirus));
		Assert.Equal(1, Count(ETileType.Virus));
		Assert.Equal(ETileType.WeakVirus, TypeAt(5, 3));
		Assert.Empty(Engine.Exceptions);
	}

	// A chicken hit beside a match lays an egg on its tile and flies to another.
	[Fact]
	public void ChickenBesideAMatchLaysAnEggAndFliesOff()
	{
		GameHost host = ObstacleStage.Enter("chicken", 2, 7, 7);
		Tile chicken = BoardTestKit.TileAt(3, 3);
		Assert.Equal(ETileType.Chicken, chicken.getTileType());
		ObstacleStage.Play(host, ObstacleStage.SwapBeside(3, 3));
		// it lands when its flight ends
		host.Wait(2);
		Assert.True(ETileType.Egg == chicken.getTileType(), Board());
		Assert.True(1 == Count(ETileType.Chicken), Board());
		Assert.True(1 == Count(ETileType.Egg), Board());
		Assert.Empty(Engine.Exceptions);
	}

	// A treasure beside a match of three puts a bonus from its table (treasure-table 1: line,
	// cross or diagonal explosives) on a tile; the chest stays.
	[Fact]
	public void TreasureBesideAMatchGivesABonusTile()
	{
		GameHost host = ObstacleStage.Enter("treasure", 2, 15, 7);
		int bonus = Count(ETileType.Explosive_Hor) + Count(ETileType.Explosive_Ver) + Count(ETileType.Explosive_CrossDiagonal);
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => run.Count == 3 && run.Exists(p => Beside(p, 3, 3))));
		Assert.Equal(ETileType.Treasure, TypeAt(3, 3));
		Assert.Equal(bonus + 1, Count(ETileType.Explosive_Hor) + Count(ETileType.Explosive_Ver) + Count(ETileType.Explosive_CrossDiagonal));
		Assert.Empty(Engine.Exceptions);
	}

	// The cauldron takes in the bomb beside it when a move ends.
	[Fact]
	public void CauldronTakesInTheBombBesideIt()
	{
		GameHost host = ObstacleStage.Enter("cauldron", 2, 14, 7);
		Assert.Equal(ETileType.Bomb_M4, TypeAt(3, 4));
		Assert.Equal("cauldron", BoardTestKit.TileAt(3, 3).tSprite.spriteName);
		ObstacleStage.Play(host, ObstacleStage.SwapAway((3, 3)));
		Assert.Equal(ETileType.Cauldron, TypeAt(3, 3));
		Assert.Equal("cauldron_bomb_m4", BoardTestKit.TileAt(3, 3).tSprite.spriteName);
		Assert.NotEqual(ETileType.Bomb_M4, TypeAt(3, 4));
		Assert.Empty(Engine.Exceptions);
	}

	static readonly (int, int)[] Ring = { (-1, -1), (0, -1), (1, -1), (1, 0), (1, 1), (0, 1), (-1, 1), (-1, 0) };

	// After each move a gear turns the eight tiles around it one place (a left and a right gear).
	[Fact]
	public void GearsTurnTheTilesAroundThem()
	{
		GameHost host = ObstacleStage.Enter("gears", 2, 8, 7);
		var rings = new Dictionary<Tile, ((int, int) gear, (int, int) cell)>();
		foreach (var (gr, gc) in new[] { (1, 3), (5, 3) })
			foreach (var (dr, dc) in Ring)
				rings[BoardTestKit.TileAt(gr + dr, gc + dc)] = ((gr, gc), (gr + dr, gc + dc));
		// a match on the top two lines moves nothing below them
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => run.TrueForAll(p => p.Item2 >= 5)));
		Assert.Equal(ETileType.GearL, TypeAt(1, 3));
		Assert.Equal(ETileType.GearR, TypeAt(5, 3));
		foreach (var (tile, (gear, cell)) in rings)
		{
			Assert.Equal(1, Math.Max(Math.Abs(tile.getRow() - gear.Item1), Math.Abs(tile.getCol() - gear.Item2)));
			Assert.NotEqual(cell, (tile.getRow(), tile.getCol()));
		}
		Assert.Empty(Engine.Exceptions);
	}

	static List<(int, int)> Closed()
	{
		var cells = new List<(int, int)>();
		for (int r = 0; r < 7; r++)
			for (int c = 0; c < 7; c++)
				if (BoardTestKit.TileAt(r, c) == null)
					cells.Add((r, c));
		return cells;
	}

	// The amoeba's closed cells creep across the board with each move (amoeba_blockdata).
	[Fact]
	public void AmoebaCreepsAfterEachMove()
	{
		GameHost host = ObstacleStage.Enter("amoeba", 2, 9, 7);
		var before = Closed();
		Assert.Equal(7, before.Count);
		Assert.True(before.TrueForAll(p => p.Item1 == 6));
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => true));
		var after = Closed();
		Assert.Equal(7, after.Count);
		Assert.NotEqual(before, after);
		Assert.Contains((0, 5), after);
		Assert.Empty(Engine.Exceptions);
	}

	// A portal at the foot of column 1 feeds the top of column 5: when a match opens column 5, the
	// tile that stood on the entry drops out of column 1 into column 5.
	[Fact]
	public void PortalFeedsItsExitColumnFromItsEntry()
	{
		GameHost host = ObstacleStage.Enter("portal", 2, 10, 7);
		Tile entry = BoardTestKit.TileAt(1, 0);
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => run.Exists(p => p.Item1 == 5) && !run.Exists(p => p.Item1 == 1)));
		Assert.Equal(5, entry.getRow());
		Assert.NotSame(entry, BoardTestKit.TileAt(1, 0));
		Assert.Empty(Engine.Exceptions);
	}

	// A bomb on a swamp is defused when the move ends.
	[Fact]
	public void SwampDefusesTheBombOnIt()
	{
		GameHost host = ObstacleStage.Enter("swamp", 2, 11, 7);
		Assert.Equal(ETileType.Bomb_M4, TypeAt(3, 0));
		ObstacleStage.Play(host, ObstacleStage.SwapAway((3, 0)));
		Assert.Equal(ETileType.Normal, TypeAt(3, 0));
		Assert.Empty(Engine.Exceptions);
	}

	// A bomb on a magic swamp opens the enchant popup: for 500 coins the bomb becomes a stronger
	// explosive.
	[Fact]
	public void MagicSwampOffersToEnchantTheBombOnIt()
	{
		GameHost host = ObstacleStage.Enter("magicswamp", 2, 12, 7);
		UserDataManager.Instance.addMoney(500);
		int coins = UserDataManager.Instance.money;
		ObstacleStage.Play(host, ObstacleStage.SwapAway((3, 0)));
		// the popup opens once the bomb has spun into the swamp
		host.Wait(2);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<MagicSwampEnchantPopup>());
		Assert.Contains("spriteSrcBomb (360,640) [bomb_m4]", host.Dump("MagicSwampEnchantPopup(Clone)"));
		Assert.True(host.Click("MagicSwampEnchantPopup(Clone)/PopupObject/OkButton"));
		host.Wait(3);
		Assert.Null(UnityEngine.Object.FindObjectOfType<MagicSwampEnchantPopup>());
		Assert.Equal(coins - 500, UserDataManager.Instance.money);
		Assert.InRange((int)TypeAt(3, 0), (int)ETileType.Bomb_Explosive_3COMBO, (int)ETileType.Bomb_Explosive_7COMBO);
		Assert.Empty(Engine.Exceptions);
	}

	// The time bomb counts down one a move; at zero the stage is lost: the countdown offer opens,
	// and closing it shows the fail result.
	[Fact]
	public void TimeBombCountsDownAndLosesTheStageAtZero()
	{
		GameHost host = ObstacleStage.Enter("timebomb", 2, 13, 7);
		Tile bomb = BoardTestKit.TileAt(3, 3);
		Assert.Equal(ETileType.TimeBomb, bomb.getTileType());
		Assert.Equal(3, bomb.TimeBombCountdown);
		ObstacleStage.Play(host, ObstacleStage.SwapAway((3, 3)));
		Assert.Equal(2, bomb.TimeBombCountdown);
		ObstacleStage.Play(host, ObstacleStage.SwapAway((bomb.getRow(), bomb.getCol())));
		Assert.Equal(1, bomb.TimeBombCountdown);
		Assert.Equal(EGameEndingStatus.NotEnded, GameManager.Instance.endingStatus);
		ObstacleStage.Play(host, ObstacleStage.SwapAway((bomb.getRow(), bomb.getCol())));
		host.Wait(3);
		Assert.Equal(EGameEndingStatus.Failed, GameManager.Instance.endingStatus);
		Assert.Equal(EGameFailType.TimeBombCountdownEnded, GameManager.Instance.getGameFailType());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<BuyMoreChancePopup>());
		Assert.True(host.Click("CloseButton"));
		host.Wait(8);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	static float ArrowTurn()
	{
		foreach (UISprite sp in UnityEngine.Object.FindObjectsOfType<UISprite>())
			if (sp.name == "GravityArrowSprite" && sp.gameObject.activeInHierarchy)
				return sp.transform.localEulerAngles.z;
		return float.NaN;
	}

	// Gravity turns clockwise every third move (gravity-table 1); the board's arrows turn with it.
	[Fact]
	public void GravityTurnsEveryThirdMove()
	{
		GameHost host = ObstacleStage.Enter("gravity", 2, 16, 7);
		float down = ArrowTurn();
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => true));
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => true));
		Assert.Equal(down, ArrowTurn());
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => true));
		host.Wait(2);
		Assert.NotEqual(down, ArrowTurn());
		Assert.Empty(Engine.Exceptions);
	}

	// A gravity block (gravity-table 2: one on the board, two moves) counts down with each move;
	// the move after it reaches zero removes it and turns the gravity to its arrow.
	[Fact]
	public void GravityBlockTurnsTheGravityWhenItsCountEnds()
	{
		GameHost host = ObstacleStage.Enter("gravityblock", 2, 17, 7);
		float down = ArrowTurn();
		Tile block = null;
		for (int r = 0; r < 7; r++)
			for (int c = 0; c < 7; c++)
				if (BoardTestKit.TileAt(r, c).gravityDirection != EGravityDirection.Invalid)
					block = BoardTestKit.TileAt(r, c);
		Assert.NotNull(block);
		Assert.Equal(EGravityDirection.Left, block.gravityDirection);
		Assert.Equal(2, block.gravityCount);
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => true));
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => true));
		Assert.Equal(0, block.gravityCount);
		Assert.Equal(down, ArrowTurn());
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => true));
		host.Wait(2);
		Assert.NotEqual(down, ArrowTurn());
		Assert.Empty(Engine.Exceptions);
	}

	// On a blind stage only the tiles near the torch are lit; when the torch falls the light
	// follows it.
	[Fact]
	public void BlindStageLightFollowsTheTorch()
	{
		GameHost host = ObstacleStage.Enter("blind", 2, 3, 7);
		Tile torch = BoardTestKit.TileAt(3, 6);
		Assert.Equal(ETileType.Torch, torch.getTileType());
		Assert.True(BoardTestKit.TileAt(3, 5).black > 0f);
		Assert.Equal(0f, BoardTestKit.TileAt(2, 3).black);
		Assert.Equal(0f, BoardTestKit.TileAt(0, 0).black);
		// a match under the torch, clear of the wires: the torch falls to (3,3), between them
		ObstacleStage.Play(host, ObstacleStage.FindSwap(run => run.Exists(p => p.Item1 == 3) && !run.Contains((2, 3)) && !run.Contains((4, 3))));
		Assert.Equal((3, 3), (torch.getRow(), torch.getCol()));
		Assert.True(BoardTestKit.TileAt(2, 3).black > 0f);
		Assert.True(BoardTestKit.TileAt(3, 2).black > 0f);
		Assert.Equal(0f, BoardTestKit.TileAt(0, 0).black);
		Assert.Empty(Engine.Exceptions);
	}

	// The board, left column first, for failure messages.
	static string Board()
	{
		var sb = new System.Text.StringBuilder("\n");
		for (int r = 0; r < 7; r++)
		{
			for (int c = 0; c < 7; c++)
			{
				Tile t = BoardTestKit.TileAt(r, c);
				sb.Append(t == null ? "  --" : " " + t.getTileType().ToString().Substring(0, 2) + (int)t.getTileColor());
			}
			sb.AppendLine();
		}
		return sb.ToString();
	}
}

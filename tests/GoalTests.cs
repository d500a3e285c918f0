using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static BoardTestKit;

/// <summary>
/// The goal stages of chapter 1 (mapdata-table header: 1-7 .. 1-14), played from the map by
/// swaps as a player's finger makes them, and the star gauge.
/// </summary>
[Collection("game")]
public class GoalTests
{
	static Dictionary<(int, int), Tile> Board()
	{
		var board = new Dictionary<(int, int), Tile>();
		foreach (Tile t in UnityEngine.Object.FindObjectsOfType<Tile>())
			if (t.gameObject.activeInHierarchy)
				board[(t.row, t.col)] = t;
		return board;
	}

	static bool Plain(Tile t)
	{
		return t != null && t.getTileType() == ETileType.Normal && t.isTileCanBeMoveDown;
	}

	/// <summary>The cells of the runs of three or more through (r,c) in the colours.</summary>
	static List<(int, int)> RunAt(Dictionary<(int, int), ETileColor> colors, int r, int c)
	{
		var cells = new List<(int, int)>();
		if (!colors.TryGetValue((r, c), out ETileColor color))
			return cells;
		foreach ((int dr, int dc) in new[] { (1, 0), (0, 1) })
		{
			var line = new List<(int, int)> { (r, c) };
			for (int k = 1; colors.TryGetValue((r + dr * k, c + dc * k), out ETileColor x) && x == color; k++) line.Add((r + dr * k, c + dc * k));
			for (int k = 1; colors.TryGetValue((r - dr * k, c - dc * k), out ETileColor x) && x == color; k++) line.Add((r - dr * k, c - dc * k));
			if (line.Count >= 3)
				cells.AddRange(line);
		}
		return cells.Distinct().ToList();
	}

	/// <summary>
	/// Every swap of two plain neighbours that makes a run, best first by the caller's weight of
	/// the run's cells and colour, then by the run's size; ties go to the lowest cells.
	/// </summary>
	internal static List<((int, int) from, (int, int) to)> Swaps(Func<List<(int, int)>, ETileColor, int> weight, bool preferLong = true)
	{
		var board = Board();
		var colors = board.Where(p => Plain(p.Value)).ToDictionary(p => p.Key, p => p.Value.getTileColor());
		var found = new List<(int w, (int, int) a, (int, int) b)>();
		foreach (var a in colors.Keys.ToList())
			foreach (var b in new[] { (a.Item1 + 1, a.Item2), (a.Item1, a.Item2 + 1) })
			{
				if (!colors.ContainsKey(b) || colors[a] == colors[b])
					continue;
				ETileColor ca = colors[a], cb = colors[b];
				colors[a] = cb; colors[b] = ca;
				var runA = RunAt(colors, a.Item1, a.Item2);
				var runB = RunAt(colors, b.Item1, b.Item2);
				colors[a] = ca; colors[b] = cb;
				if (runA.Count > 0)
					found.Add((weight(runA, cb) * 100 + (preferLong ? runA.Count : -runA.Count), b, a));
				if (runB.Count > 0)
					found.Add((weight(runB, ca) * 100 + (preferLong ? runB.Count : -runB.Count), a, b));
			}
		return found.OrderByDescending(f => f.w).ThenBy(f => f.a.Item2 + f.b.Item2).Select(f => (f.a, f.b)).ToList();
	}

	/// <summary>
	/// A finger's bomb shot: press the bomb, drag so the crosshair (one tile above the finger)
	/// sits on the target, hold, lift; then the board settles.
	/// </summary>
	internal static void Shoot(GameHost host, Tile bomb, Tile target)
	{
		Vector2 a = Screen(bomb), b = Screen(target);
		var board = Board();
		float tile = Screen(board[(0, 1)]).y - Screen(board[(0, 0)]).y;
		host.Press(a.x, a.y);
		host.Wait(0.5f);
		host.Drag((a.x + b.x) / 2, (a.y + b.y) / 2 - tile);
		host.Drag(b.x, b.y - tile);
		host.Wait(0.5f);
		host.Release(b.x, b.y - tile);
		Settle(host);
	}

	/// <summary>Swaps (the best by weight) until the goal ends the game or the moves run out.</summary>
	internal static int PlayUntilEnded(GameHost host, int maxMoves, Func<List<(int, int)>, ETileColor, int> weight, bool preferLong = true)
	{
		int moves = 0;
		for (int idle = 0; moves < maxMoves && idle < 10 && GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded; )
		{
			var swaps = Swaps(weight, preferLong);
			if (swaps.Count == 0 || GameManager.Instance.gameStatus != EGameStatus.Stopped)
			{
				idle++;
				host.Wait(1);
				continue;
			}
			Swap(host, swaps[0].from, swaps[0].to);
			moves++;
		}
		return moves;
	}

	internal static string Target()
	{
		GameSceneTargetManager.Instance.setValues(out int current, out int max);
		return current + "/" + max;
	}

	/// <summary>Weight: how many of the cells the run covers or touches.</summary>
	internal static Func<List<(int, int)>, ETileColor, int> Near(params (int, int)[] cells)
	{
		return (run, color) => cells.Count(c => run.Any(x => Math.Abs(c.Item1 - x.Item1) + Math.Abs(c.Item2 - x.Item2) <= 1));
	}

	static void AssertWon(string target)
	{
		Assert.Equal(target, Target());
		Assert.Contains(GameManager.Instance.endingStatus, new[] { EGameEndingStatus.Succeeded_Initial, EGameEndingStatus.Succeeded_Replace, EGameEndingStatus.Succeeded_Explosive });
		Assert.Empty(Engine.Exceptions);
	}

	static string Sprite(GameHost host, string name)
	{
		return host.Find(name).GetComponent<UISprite>().spriteName;
	}

	[Fact]
	public void ScoreStageWonAndTheStarGaugeLightsItsFirstStar()
	{
		GameHost host = PlayStageInTestMode("score", "INDEX:0/1-1", 1);
		// the gauge runs to the three-star score; the stage is won past the one-star score
		Assert.Equal("0/1200", Target());
		Assert.Equal("small_star_bg", Sprite(host, "StarGaugeManager/Star0"));
		Assert.Equal(1, PlayUntilEnded(host, 10, (run, color) => 0));
		GameSceneTargetManager.Instance.setValues(out int score, out int max);
		Assert.InRange(score, 60, 599);
		Assert.Contains(GameManager.Instance.endingStatus, new[] { EGameEndingStatus.Succeeded_Initial, EGameEndingStatus.Succeeded_Replace, EGameEndingStatus.Succeeded_Explosive });
		Assert.Equal("small_star", Sprite(host, "StarGaugeManager/Star0"));
		Assert.Equal("small_star_bg", Sprite(host, "StarGaugeManager/Star1"));
		Assert.Equal(score.ToString(), host.Find("StarGaugeManager/scoreLabel").GetComponent<UILabel>().text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MissionStageWonByMatchingRedsAndGreens()
	{
		GameHost host = PlayStageInTestMode("mission", "INDEX:6/1-7", 6);
		Assert.Equal("0/12", Target());
		Assert.Contains("[block_0]", host.Dump("Target_AchieveMission"));
		PlayUntilEnded(host, 20, (run, color) => color == ETileColor.Red || color == ETileColor.Green ? 1 : 0);
		AssertWon("12/12");
	}

	[Fact]
	public void CollectStageWonByBreakingItsRocks()
	{
		GameHost host = PlayStageInTestMode("collect", "INDEX:7/1-8", 7);
		Assert.Equal("0/3", Target());
		PlayUntilEnded(host, 20, Near((1, 3), (3, 3), (5, 3)));
		AssertWon("3/3");
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Tile>(), t => t.getTileType() == ETileType.Rock);
	}

	[Fact]
	public void MarbleStageWonWhenTheMarbleFallsIntoTheBasket()
	{
		GameHost host = PlayStageInTestMode("marble", "INDEX:8/1-9", 8);
		Assert.Equal("0/1", Target());
		Tile marble = UnityEngine.Object.FindObjectsOfType<Tile>().Single(t => t.getTileType() == ETileType.BLOCK);
		Assert.Equal("3,5", marble.name);
		// runs in the marble's column under it let it fall
		PlayUntilEnded(host, 20, (run, color) =>
		{
			Tile m = UnityEngine.Object.FindObjectsOfType<Tile>().FirstOrDefault(t => t.getTileType() == ETileType.BLOCK);
			return m == null ? 0 : run.Count(x => x.Item1 == m.row && x.Item2 < m.col);
		}, false);
		AssertWon("1/1");
		Assert.Equal(1, GameManager.Instance.gatheredMarbleCount(0));
	}

	[Fact]
	public void ShadowStageWonByMatchingOverTheShadows()
	{
		GameHost host = PlayStageInTestMode("shadow", "INDEX:10/1-11", 10);
		Assert.Equal("0/6", Target());
		MirrorManager shadows = UnityEngine.Object.FindObjectOfType<MirrorManager>();
		Func<int, int, bool> shadowAt = (r, c) => shadows.shadowSprite(r, c) != null && shadows.shadowSprite(r, c).gameObject.activeInHierarchy;
		Assert.True(shadowAt(3, 0));
		PlayUntilEnded(host, 20, (run, color) => run.Count(x => shadowAt(x.Item1, x.Item2)), false);
		AssertWon("6/6");
		Assert.False(shadowAt(3, 0));
	}

	[Fact]
	public void MirrorStageWonByBreakingBothMirrors()
	{
		GameHost host = PlayStageInTestMode("mirror", "INDEX:11/1-12", 11);
		Assert.Equal("0/2", Target());
		PlayUntilEnded(host, 20, Near((2, 2), (4, 4)));
		AssertWon("2/2");
	}

	/// <summary>A bomb within a shot of a dwarf, and that dwarf; nulls when none.</summary>
	static (Tile bomb, Tile dwarf) BombByDwarf()
	{
		var tiles = UnityEngine.Object.FindObjectsOfType<Tile>().Where(t => t.gameObject.activeInHierarchy).ToList();
		foreach (Tile dwarf in tiles.Where(t => t.DwarfID > 0))
			foreach (Tile bomb in tiles.Where(t => t.isTileBombCanShoot(true) && t.DwarfID <= 0))
			{
				int dr = Math.Abs(bomb.row - dwarf.row), dc = Math.Abs(bomb.col - dwarf.col);
				if (dr <= 2 && dc <= 2 && dr + dc <= 3 && dr + dc > 0)
					return (bomb, dwarf);
			}
		return (null, null);
	}

	/// <summary>Shoots a bomb at a dwarf when one is in reach, else swaps for long runs near them.</summary>
	static int HuntDwarfs(GameHost host, int maxMoves)
	{
		int moves = 0;
		for (int idle = 0; moves < maxMoves && idle < 10 && GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded; )
		{
			if (GameManager.Instance.gameStatus != EGameStatus.Stopped)
			{
				idle++;
				host.Wait(1);
				continue;
			}
			var (bomb, dwarf) = BombByDwarf();
			if (bomb != null)
				Shoot(host, bomb, dwarf);
			else
			{
				var dwarfs = UnityEngine.Object.FindObjectsOfType<Tile>().Where(t => t.DwarfID > 0).Select(t => (t.row, t.col)).ToArray();
				var swaps = Swaps(Near(dwarfs));
				if (swaps.Count == 0)
				{
					idle++;
					host.Wait(1);
					continue;
				}
				Swap(host, swaps[0].from, swaps[0].to);
			}
			moves++;
		}
		return moves;
	}

	[Fact]
	public void DwarfStageWonByShootingBombsAtTheDwarfs()
	{
		GameHost host = PlayStageInTestMode("dwarf", "INDEX:9/1-10", 9);
		Assert.Equal("0/2", Target());
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Tile>().Count(t => t.DwarfID > 0));
		HuntDwarfs(host, 20);
		// once won, further gains count as score on the panel
		Assert.Equal(2, GameManager.Instance.dwarfCount);
		Assert.Contains(GameManager.Instance.endingStatus, new[] { EGameEndingStatus.Succeeded_Initial, EGameEndingStatus.Succeeded_Replace, EGameEndingStatus.Succeeded_Explosive });
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BossStageOpensWithADecayAttack()
	{
		PlayStageInTestMode("boss", "INDEX:12/1-13", 10);
		// the opening attack spoiled the boss's start count of tiles (boss-table 0: one), then let go
		Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<Tile>().Count(t => t.decayed));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BossStageSpoiledTileClearedInACascadeCostsNoMove()
	{
		GameHost host = PlayStageInTestMode("boss-moves", "INDEX:12/1-13", 12);
		// the third swap's cascade clears a spoiled tile (a blast of its match): still one move each
		Assert.Equal(3, HuntDwarfs(host, 3));
		Assert.Equal(1, AchievementExManager.sharedManager.getValue(AchievementExManager.ACHIV_CATEGORY_DECAY));
		Assert.Equal(3, GameManager.Instance.getMoveCount());
	}

	[Fact]
	public void MakeExplosiveStageWonWhenTheCauldronCombinesTwoBombs()
	{
		GameHost host = PlayStageInTestMode("explosive", "INDEX:13/1-14", 2);
		Assert.Equal("0/1", Target());
		Tile cauldron = UnityEngine.Object.FindObjectsOfType<Tile>().Single(t => t.name == "3,3");
		Assert.Equal(ETileType.Cauldron, cauldron.getTileType());
		Assert.Equal(2, CountTiles(ETileType.Bomb_M4));
		// once a move has settled, the cauldron eats the two M4s beside it and brews one explosive
		PlayUntilEnded(host, 3, (run, color) => 0);
		Assert.Equal(ETileType.Bomb_Explosive_3COMBO, cauldron.getTileType());
		AssertWon("1/1");
	}
}

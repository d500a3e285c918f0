/*
 * Drives the test build's console on the map by clicking it and then checks game state.
 * OpenConsole opens the map for the named test and clicks the toggle so the console slides in, and
 * every test starts from it. Icon reads a stage button's background sprite, where "map_icon_lock"
 * means the stage is locked. Each test ends by asserting the engine recorded no exceptions.
 */
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The test build's console on the map (slid in by its toggle button): test mode opens every
/// stage, the reset buttons wipe progress, coins, hearts, level and the data log, the status
/// button logs the game status into the console.
/// </summary>
[Collection("game")]
public class DebugButtonTests
{
	static GameHost OpenConsole(string test)
	{
		GameHost host = GameTestHost.OpenMap(test);
		Assert.True(host.Click("TestModeToggleButton"));
		// The one-second wait lets the slide finish before the console is used; the status test
		// expects it at x 200 afterwards.
		host.Wait(1);
		return host;
	}

	static string Icon(GameHost host, string stage)
	{
		// Stage buttons are found by names like "INDEX:5/1-6".
		return host.Find(stage).GetComponent<MapSelectButton>().bgImage.spriteName;
	}

	[Fact]
	public void TestModeButtonOpensEveryStageAndClosesThemAgain()
	{
		GameHost host = OpenConsole("debug-test-mode");
		Assert.Equal("map_icon_lock", Icon(host, "INDEX:5/1-6"));

		Assert.True(host.Click("TestModeButton"));
		host.Wait(1);
		Assert.True(UserDataManager.Instance.isTestVersion);
		Assert.Equal("TEST ON !", Object.FindObjectOfType<TestModeButton>().label.text);
		Assert.NotEqual("map_icon_lock", Icon(host, "INDEX:5/1-6"));
		Assert.NotEqual("map_icon_lock", Icon(host, "INDEX:13/1-14"));

		Assert.True(host.Click("TestModeButton"));
		host.Wait(1);
		Assert.False(UserDataManager.Instance.isTestVersion);
		Assert.Equal("TEST OFF.", Object.FindObjectOfType<TestModeButton>().label.text);
		Assert.Equal("map_icon_lock", Icon(host, "INDEX:5/1-6"));
		// Turning test mode off must leave exactly one button of that name, so remaking the map's
		// buttons does not duplicate them.
		Assert.Single(Object.FindObjectsOfType<MapSelectButton>(), b => b.name == "INDEX:5/1-6");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ResetButtonsWipeProgressCoinsHeartsLevelAndLog()
	{
		GameHost host = OpenConsole("debug-resets");
		UserDataManager user = UserDataManager.Instance;
		// Progress, coins, hearts, level and the log are first moved off their reset values so
		// each reset has a visible effect; addExp(100000) must raise the level above 1.
		GameDataManager.Instance.SaveStageNumber(3, true);
		user.money = 500;
		user.currentHeart = 1;
		user.addExp(100000);
		Assert.True(user.currentLevel > 1);
		Utility.saveValue<int>("dataLog", 1);

		Assert.True(host.Click("GemResetButton"));
		Assert.Equal(0, user.money);
		Assert.True(host.Click("StaminaResetButton"));
		Assert.Equal(user.maxHeart, user.currentHeart);
		Assert.True(host.Click("LevelResetButton"));
		Assert.Equal(1, user.currentLevel);
		Assert.True(host.Click("ResetLogButton"));
		Assert.False(Utility.isValueStored("dataLog"));

		// ResetButton runs last and is followed by a wait, since the stage check after it reads
		// the remade map.
		Assert.True(host.Click("ResetButton"));
		host.Wait(1);
		Assert.Equal(0, GameDataManager.Instance.MaxReachedStageNumber);
		// the map's buttons are made again: only the first stage open
		Assert.Equal("map_icon_lock", Icon(host, "INDEX:1/1-2"));
		Assert.Single(Object.FindObjectsOfType<MapSelectButton>(), b => b.name == "INDEX:1/1-2");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StatusButtonLogsTheGameStatusIntoTheConsoleAndTheToggleHidesIt()
	{
		GameHost host = OpenConsole("debug-status");
		GameObject console = host.Find("DebugConsole");
		// The console's x is 200 when shown and 330 when hidden, checked to one decimal place.
		Assert.Equal(200f, console.transform.localPosition.x, 1);

		Assert.True(host.Click("StatusDebugButton"));
		Assert.Contains("CURRENT STATUS : " + GameManager.Instance.gameStatus, Object.FindObjectOfType<LogManager>().logLabel.text);

		Assert.True(host.Click("TestModeToggleButton"));
		host.Wait(1);
		Assert.Equal(330f, console.transform.localPosition.x, 1);
		Assert.Empty(Engine.Exceptions);
	}
}

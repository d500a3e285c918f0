using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game through the host on a fresh save folder, as a new install would: the game's
/// lazily made singletons (UserDataManager, GameDataManager, GameManager...) are dropped first,
/// since they outlive Engine.Reset in a test process. Then the taps the tests share: intro to map,
/// the daily bonus, a stage's start popup and its start button, and finding and tapping components.
/// </summary>
public static class GameTestHost
{
	public static string NewSaveFolder(string name)
	{
		return Path.Combine(Path.GetTempPath(), "game-tests-" + name + "-" + Guid.NewGuid().ToString("N"));
	}

	public static GameHost Start(string name)
	{
		string saves = NewSaveFolder(name);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", saves);
		DropSingletons();
		// the Facebook stand-in's session outlives a test; a new install has none
		Facebook.Unity.FB.LogOut();
		var host = new GameHost();
		host.Output = TextWriter.Null;
		host.Start(saves);
		return host;
	}

	/// <summary>Sets every static field (of the game or a stand-in) that holds its own class's single instance back to null (CGLog's settings stay).</summary>
	public static void DropSingletons()
	{
		foreach (Type type in typeof(GameManager).Assembly.GetTypes().Concat(typeof(UICamera).Assembly.GetTypes()))
		{
			if (type.ContainsGenericParameters || type == typeof(CGLog))
				continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral)
					field.SetValue(null, null);
		}
		GameManager.mapData = null;
	}

	/// <summary>Intro -> map: the intro's start button (with allStages the test-version switch first, which opens every stage).</summary>
	public static void IntroToMap(GameHost host, bool allStages = false)
	{
		if (allStages)
			Assert.True(host.Click("TestModeButton"));
		Assert.True(host.Click("StartButton"));
		host.Wait(3);
		Assert.Equal("map new", Engine.LoadedScene);
	}

	/// <summary>Takes the daily bonus the map opens with.</summary>
	public static void TakeDailyBonus(GameHost host)
	{
		Assert.True(host.Click("GetButton"));
		host.Wait(2);
	}

	/// <summary>Intro -> map of a clean save (no Facebook session, as a new install), past the daily bonus it opens with.</summary>
	public static GameHost OpenMap(string test, bool allStages = false)
	{
		GameHost host = Start(test);
		host.Wait(3);
		IntroToMap(host, allStages);
		TakeDailyBonus(host);
		return host;
	}

	/// <summary>Intro -> test-version switch -> map -> the stage's button -> its start popup.</summary>
	public static GameHost OpenStagePopup(string test, string stageButton)
	{
		GameHost host = Start(test);
		host.Wait(3);
		IntroToMap(host, allStages: true);
		Assert.True(host.Click(stageButton));
		host.Wait(2);
		return host;
	}

	/// <summary>From the start popup into the game, past the opening (seconds long).</summary>
	public static void StartFromPopup(GameHost host, float seconds = 5)
	{
		Assert.True(host.Click("StartButton"));
		host.Wait(seconds);
		Assert.Equal("game", Engine.LoadedScene);
	}

	/// <summary>The one live component of the type; null when none.</summary>
	public static T One<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType<T>().SingleOrDefault();
	}

	/// <summary>A tap on the component's object, then one frame.</summary>
	public static void Tap(GameHost host, Component c)
	{
		Assert.True(UICamera.Click(c.gameObject));
		host.Step();
	}

	/// <summary>Steps frames until the object is there, at most 900; the object, or null.</summary>
	public static GameObject WaitFor(GameHost host, string name)
	{
		for (int i = 0; i < 900 && host.Find(name) == null; i++)
			host.Step();
		return host.Find(name);
	}

	/// <summary>A popup on screen: its darkness faded in and its body at full size.</summary>
	public static bool Shown(PopupBase popup)
	{
		return popup != null && popup.darkness.alpha > 0.1f && popup.popupObject.transform.localScale.x > 0.5f;
	}

	/// <summary>The item button (start popup or game bar) of the item type.</summary>
	public static ItemButton ItemButtonFor(EItemType type)
	{
		return UnityEngine.Object.FindObjectsOfType<ItemButton>().First(b => b.itemData != null && b.itemData.itemType == type);
	}
}

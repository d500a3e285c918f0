using System;
using System.IO;
using System.Reflection;
using Host;

/// <summary>
/// Starts the game through the host on a fresh save folder, as a new install would: the game's
/// lazily made singletons (UserDataManager, GameDataManager, GameManager...) are dropped first,
/// since they outlive Engine.Reset in a test process.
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

	/// <summary>Sets every static field that holds its own class's single instance back to null (CGLog's settings stay).</summary>
	public static void DropSingletons()
	{
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters || type == typeof(CGLog))
				continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral)
					field.SetValue(null, null);
		}
		GameManager.mapData = null;
	}
}

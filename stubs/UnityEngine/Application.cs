// Engine stand-in (UnityEngine.Application, Screen, SleepTimeout, SystemInfo, PlayerPrefs, Caching and their
// enums): settings the host can set; saves in a folder from the environment; OpenURL is logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Chinese = 6, Czech = 7,
		Dutch = 9, English = 10, French = 14, German = 15,
		Greek = 16, Italian = 21, Japanese = 22, Korean = 23,
		Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
		Spanish = 34, Turkish = 37,
		Hungarian = 18
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				// Unlike Unity, where this path is fixed per platform and app, this stub reads
				// GAME_DATA_PATH, falls back to a game-data folder under the temp path, and
				// creates the folder on each read.
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string loadedLevelName { get { return Engine.LoadedScene; } }

		public static void LoadLevel(string name) { Engine.RequestLoad(name); }

		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name); }

		public static void OpenURL(string url)
		{
			// This stub only logs the address, while Unity hands it to the system to open.
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;

		public static int height { get; set; } = 1280;

		public static float dpi { get; set; } = 320f;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Stand-in";
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}

	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string storeFile;

		static Store Data
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (store == null || file != storeFile)
				{
					storeFile = file;
					store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
				}
				return store;
			}
		}

		public static void Save() { File.WriteAllText(storeFile ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Data)); }

		public static int GetInt(string key, int defaultValue) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }

		/// <summary>
		/// Each Set writes the whole store to disk at once; Unity writes only on Save or on quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }

		public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; Save(); }

		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

		static void Remove(string key)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
		}
	}
}

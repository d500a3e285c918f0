using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Does the engine's part for the game: registers the scenes and prefabs, starts the server
	/// stand-in, loads "intro", then runs frames and feeds input as the commands say.
	/// Tests drive the game through the same class. Debug.Log goes to the console (the engine
	/// stand-in writes it there).
	/// </summary>
	public class GameHost
	{
		public const float FrameTime = 1f / 30f;

		// How long one step waits for the HTTP requests sent during it.
		const int RequestTimeoutMs = 10000;

		public TextWriter Output = Console.Out;

		public static string ServerUrl { get; private set; }

		// The finger held down between press and release (the device build reads Input touches).
		bool touching;
		Vector2 touchPosition;

		/// <summary>
		/// Registers scenes and prefabs, points the game at the server stand-in and loads the intro.
		/// dataPath is the save folder (Application.persistentDataPath); null keeps the environment's.
		/// </summary>
		public void Start(string dataPath = null)
		{
			if (dataPath != null)
				Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
			if (ServerUrl == null)
				ServerUrl = GameServer.Start();
			NetworkHandlerEx.SERVER_IP = ServerUrl;
			Screen.width = 720;
			Screen.height = 1280;
			Engine.Reset();
			Scenes.Register();
			Prefabs.Register();
			Engine.LoadScene("intro");
		}

		/// <summary>
		/// One frame; then waits (wall time) for the HTTP requests the frame sent, so their replies
		/// arrive in the next frame, in order, however slow the machine.
		/// </summary>
		public void Step()
		{
			if (touching)
				SetTouch(TouchPhase.Stationary);
			Frame();
		}

		void Frame()
		{
			Engine.Step(FrameTime);
			Stopwatch watch = Stopwatch.StartNew();
			while (WWW.pendingRequests > 0 && watch.ElapsedMilliseconds < RequestTimeoutMs)
				Thread.Sleep(1);
		}

		public void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames; i++)
				Step();
		}

		/// <summary>
		/// The active object named NAME (names may hold '/', e.g. the map's "INDEX:0/1-1"), else the
		/// one at the path first/second/... (first is any active object's name).
		/// </summary>
		public GameObject Find(string name)
		{
			foreach (Transform t in Live())
				if (t.name == name)
					return t.gameObject;
			return name.Contains("/") ? GameObject.Find(name) : null;
		}

		public bool Click(string name)
		{
			GameObject target = Find(name);
			if (target == null)
			{
				Output.WriteLine("click: no active object named " + name);
				return false;
			}
			if (!UICamera.Click(target))
			{
				Output.WriteLine("click: " + name + " takes no taps now");
				return false;
			}
			Step();
			return true;
		}

		// A touch goes both ways the game reads it: NGUI's events (UICamera) and Input (the mouse,
		// and the touches the device build's TouchManager and Utility.AllTouchedPosition read).
		public void Press(float x, float y)
		{
			Vector2 at = new Vector2(x, y);
			touching = true;
			touchPosition = at;
			Input.mousePosition = at;
			Input.SetMouseButton(0, true);
			SetTouch(TouchPhase.Began);
			UICamera.Press(at);
			Frame();
		}

		public void Drag(float x, float y)
		{
			Vector2 at = new Vector2(x, y);
			touchPosition = at;
			Input.mousePosition = at;
			SetTouch(TouchPhase.Moved);
			UICamera.Drag(at);
			Frame();
		}

		public void Release(float x, float y)
		{
			Vector2 at = new Vector2(x, y);
			touching = false;
			touchPosition = at;
			Input.mousePosition = at;
			Input.SetMouseButton(0, false);
			SetTouch(TouchPhase.Ended);
			UICamera.Release(at);
			Frame();
		}

		void SetTouch(TouchPhase phase)
		{
			Input.SetTouches(new Touch { position = touchPosition, phase = phase });
		}

		static List<Transform> Live()
		{
			List<Transform> list = new List<Transform>();
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
				list.Add(go.transform);
			return list;
		}

		/// <summary>The active objects (below NAME): name, screen position, label text, sprite, alpha when below 1 (0: hidden).</summary>
		public string Dump(string name = null)
		{
			var text = new StringBuilder();
			if (name != null)
			{
				GameObject start = Find(name);
				if (start != null)
					DumpTree(start.transform, 0, text);
				else
					text.AppendLine("dump: no active object named " + name);
			}
			else
			{
				foreach (Transform t in Live())
					if (t.parent == null)
						DumpTree(t, 0, text);
			}
			return text.ToString();
		}

		static void DumpTree(Transform t, int depth, StringBuilder text)
		{
			if (!t.gameObject.activeInHierarchy)
				return;
			Vector2 screen = UICamera.WorldToScreen(t.position);
			text.Append(new string(' ', depth * 2)).Append(t.name).Append(" (").Append((int)Math.Round(screen.x)).Append(',').Append((int)Math.Round(screen.y)).Append(')');
			UILabel label = t.GetComponent<UILabel>();
			if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
				text.Append(" \"").Append(label.text).Append('"');
			UISprite sprite = t.GetComponent<UISprite>();
			if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
				text.Append(" [").Append(sprite.spriteName).Append(']');
			UIRect rect = t.GetComponent<UIRect>();
			if (rect != null && rect.finalAlpha < 1f)
				text.Append(" alpha ").Append(rect.finalAlpha.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			text.AppendLine();
			for (int i = 0; i < t.childCount; i++)
				DumpTree(t.GetChild(i), depth + 1, text);
		}

		/// <summary>Runs one command line; false when the line is not a command.</summary>
		public bool Run(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				return true;
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			string rest = string.Join(" ", words, 1, words.Length - 1);
			switch (words[0])
			{
				case "wait": Wait(float.Parse(words[1], inv)); return true;
				case "click": return Click(rest);
				case "press": Press(float.Parse(words[1], inv), float.Parse(words[2], inv)); return true;
				case "drag": Drag(float.Parse(words[1], inv), float.Parse(words[2], inv)); return true;
				case "release": Release(float.Parse(words[1], inv), float.Parse(words[2], inv)); return true;
				case "dump": Output.Write(Dump(words.Length > 1 ? rest : null)); return true;
				case "scene": Output.WriteLine(Engine.LoadedScene); return true;
				// the random boards (O cells) come out the same on every run, as in the tests
				case "seed": UnityEngine.Random.InitState(int.Parse(words[1], inv)); return true;
			}
			Output.WriteLine("unknown command: " + line);
			return false;
		}
	}
}

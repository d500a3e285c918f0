// Engine stand-in (UnityEngine.Input, Touch, TouchPhase, KeyCode): holds what the host injects.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public static class Input
	{
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static Touch[] touches = new Touch[0];

		public static Vector3 mousePosition { get; set; }

		public static bool touchSupported { get; set; } = true;

		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetMouseButton(int button) { return held[button]; }

		public static bool GetMouseButtonDown(int button) { return down[button]; }

		public static bool GetMouseButtonUp(int button) { return up[button]; }

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		public static bool anyKeyDown { get { return keysDown.Count > 0 || down[0] || down[1] || down[2]; } }

		// Host side: a button held or let go; Down/Up hold for the next step only.
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !held[button])
				down[button] = true;
			if (!pressed && held[button])
				up[button] = true;
			held[button] = pressed;
		}

		// Host side: the touches of the next step only.
		public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

		// Host side: a key pressed for the next step only.
		public static void SetKeyDown(KeyCode key)
		{
			keysDown.Add(key);
			keysUp.Add(key);
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && keysHeld.Add(key))
				keysDown.Add(key);
			if (!pressed && keysHeld.Remove(key))
				keysUp.Add(key);
		}

		internal static void EndStep()
		{
			for (int i = 0; i < 3; i++)
				down[i] = up[i] = false;
			keysDown.Clear();
			keysUp.Clear();
			touches = new Touch[0];
		}

		internal static void Clear()
		{
			EndStep();
			for (int i = 0; i < 3; i++)
				held[i] = false;
			keysHeld.Clear();
			mousePosition = Vector3.zero;
		}
	}
}

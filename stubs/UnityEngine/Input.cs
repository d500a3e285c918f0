// Engine stand-in (UnityEngine.Input, Touch, TouchPhase, KeyCode): holds what the host injects.

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static Touch[] touches = new Touch[0];

		public static Vector3 mousePosition { get; set; }

		public static bool GetMouseButtonDown(int button) { return down[button]; }

		public static bool GetMouseButtonUp(int button) { return up[button]; }

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index) { return touches[index]; }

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

		internal static void EndStep()
		{
			for (int i = 0; i < 3; i++)
				down[i] = up[i] = false;
			touches = new Touch[0];
		}

		internal static void Clear()
		{
			EndStep();
			for (int i = 0; i < 3; i++)
				held[i] = false;
			mousePosition = Vector3.zero;
		}
	}
}

// Engine stand-in (UnityEngine.Time): the step clock that Engine.Step advances; no wall time.
namespace UnityEngine
{
	public static class Time
	{
		internal static float unscaledTimeValue, deltaValue, unscaledDeltaValue;
		internal static int frame;

		public static float timeScale = 1f;

		public static float deltaTime { get { return deltaValue; } }
		public static float unscaledDeltaTime { get { return unscaledDeltaValue; } }
		public static float realtimeSinceStartup { get { return unscaledTimeValue; } }
		public static int frameCount { get { return frame; } }
	}
}

// Engine stand-in (UnityEngine.Time): the step clock that Engine.Step advances; no wall time.
namespace UnityEngine
{
	public static class Time
	{
		internal static float timeValue, unscaledTimeValue, deltaValue, unscaledDeltaValue;
		internal static int frame;

		public static float timeScale = 1f;

		public static float deltaTime { get { return deltaValue; } }
		public static float unscaledDeltaTime { get { return unscaledDeltaValue; } }
		public static float smoothDeltaTime { get { return deltaValue; } }
		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return timeValue; } }
		public static float unscaledTime { get { return unscaledTimeValue; } }
		public static float timeSinceLevelLoad { get { return timeValue - Engine.sceneLoadTime; } }
		public static float realtimeSinceStartup { get { return unscaledTimeValue; } }
		public static int frameCount { get { return frame; } }
	}
}

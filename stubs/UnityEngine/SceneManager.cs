// Engine stand-in (UnityEngine.SceneManagement): scene loads the engine does at the end of the step.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		public string name { get; internal set; }

		public bool isLoaded { get { return name == Engine.LoadedScene; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Engine.LoadedScene }; }

		public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoad(sceneName); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestLoad(sceneName); }
	}
}

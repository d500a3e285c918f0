// Engine stand-in (UnityEngine.SceneManagement): the loaded scene.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Engine.LoadedScene }; }
	}
}

// Engine stand-in (UnityEngine.Resources): text assets from the Resources folder beside the program,
// prefabs from the host's list, blank placeholders for art and sound.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
		static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
		static readonly string[] textExtensions = { ".xml", ".txt", ".bytes", ".json" };

		// Host side: the prefab at path; build fills the template object (inside a build batch).
		public static void RegisterPrefab(string path, Action<GameObject> build)
		{
			prefabs[path] = build;
			templates.Remove(path);
		}

		internal static void ForgetTemplates() { templates.Clear(); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			if ((type == typeof(Object) || type == typeof(GameObject)) && prefabs.ContainsKey(path))
				return Template(path);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				TextAsset text = LoadText(path);
				if (text != null)
					return text;
			}
			if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material) || type == typeof(Font))
			{
				// map backgrounds keep a map's shape (1024 x 4096): the map plate sizes its background from it
				Object blank = type != typeof(Texture) ? (Object)Activator.CreateInstance(type)
					: path.StartsWith("map_bg_canvas/") ? new Texture { width = 1024, height = 4096 } : new Texture2D(2, 2);
				blank.name = Path.GetFileName(path);
				return blank;
			}
			Debug.LogWarning("Resources.Load: nothing at '" + path + "' (" + type.Name + ")");
			return null;
		}

		static GameObject Template(string path)
		{
			GameObject template;
			if (templates.TryGetValue(path, out template) && template)
				return template;
			template = new GameObject(Path.GetFileName(path));
			template.isAsset = true;
			template.activeCache = false;
			templates[path] = template;
			Engine.BeginBuild();
			try
			{
				prefabs[path](template);
			}
			finally
			{
				Engine.EndBuild();
			}
			return template;
		}

		static TextAsset LoadText(string path)
		{
			string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string ext in textExtensions)
			{
				string file = basePath + ext;
				if (File.Exists(file))
				{
					TextAsset asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}
	}
}

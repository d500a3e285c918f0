// NGUI stand-in (NGUITools): children and widgets made under a parent, sound without a device
// (an AudioSource that keeps what it was asked to play), and Save/Load as files in persistentDataPath.
using System.IO;
using UnityEngine;

public static class NGUITools
{
	static GameObject mSoundHolder;
	static AudioSource mOneShot;

	// A clone of prefab under parent: parent's layer, local position zero, rotation identity, scale one.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// A new empty object under parent, set up as above.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// A new child named after T (without a "UI" prefix) holding a T.
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		string name = typeof(T).Name;
		go.name = name.StartsWith("UI") ? name.Substring(2) : name;
		return go.AddComponent<T>();
	}

	// A new 100 x 100 widget child, drawn above every widget already under go.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.type = UIBasicSprite.Type.Simple;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		if (go != null)
			foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
				if (w.depth > depth) depth = w.depth;
		return depth + 1;
	}

	// Takes a GameObject out of its parent at once, then destroys it (at the end of the frame).
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is Transform) obj = ((Transform)obj).gameObject;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	// The component T on go or on the nearest parent that has one.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T comp = go.GetComponent<T>();
		for (Transform t = go.transform.parent; t != null && comp == null; t = t.parent)
			comp = t.gameObject.GetComponent<T>();
		return comp;
	}

	// No audio device: the source only keeps clip, volume, pitch and loop. One-shots share one source;
	// each loop gets its own, so that the caller can stop it. Null for no clip or a silent volume.
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch, bool loop)
	{
		if (clip == null || volume <= 0.01f) return null;
		if (mSoundHolder == null)
		{
			mSoundHolder = new GameObject("NGUI Sound");
			mOneShot = null;
		}
		AudioSource source = loop ? mSoundHolder.AddComponent<AudioSource>() : mOneShot;
		if (source == null) source = mOneShot = mSoundHolder.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		source.Play();
		return source;
	}

	// Writes the bytes to persistentDataPath/fileName; null bytes delete the file.
	public static bool Save(string fileName, byte[] bytes)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		if (bytes == null)
		{
			if (File.Exists(path)) File.Delete(path);
			return true;
		}
		try
		{
			File.WriteAllBytes(path, bytes);
		}
		catch (System.Exception ex)
		{
			Debug.LogError(ex.Message);
			return false;
		}
		return true;
	}

	// The bytes of persistentDataPath/fileName, or null when there is no such file.
	public static byte[] Load(string fileName)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}
}

// Engine stand-in (UnityEngine.AudioSource, ParticleSystem, Animator, Renderer, TrailRenderer): plain parts
// that remember what was asked of them; nothing is heard or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;
		public bool isPlaying { get; private set; }
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		public void Play() { isPlaying = clip != null; }

		public void Play(ulong delay) { Play(); }

		public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }

		public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }

		public void Stop() { isPlaying = false; }

		public void Pause() { isPlaying = false; }

		public void UnPause() { isPlaying = clip != null; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class ParticleSystem : Component
	{
		public bool loop = true;
		public bool playOnAwake = true;
		public float duration = 1f;
		public float startDelay;
		public float playbackSpeed = 1f;
		public int playCount, stopCount;
		bool playing, paused;

		public bool isPlaying { get { return playing; } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !playing && !paused; } }
		public bool IsAlive() { return playing; }
		public bool IsAlive(bool withChildren) { return playing; }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			playing = true;
			paused = false;
			playCount++;
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
					if (ps != this)
						ps.Play(false);
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			playing = paused = false;
			stopCount++;
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
					if (ps != this)
						ps.Stop(false);
		}

		public void Pause() { if (playing) { playing = false; paused = true; } }

		public void Clear() { }

		public void Clear(bool withChildren) { }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public string lastPlayed;
		public readonly List<string> played = new List<string>();
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void Play(string stateName) { Play(stateName, -1, 0f); }

		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			lastPlayed = stateName;
			played.Add(stateName);
		}

		public void SetTrigger(string name) { parameters[name] = true; }

		public void ResetTrigger(string name) { parameters.Remove(name); }

		public void SetBool(string name, bool value) { parameters[name] = value; }

		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }

		public void SetInteger(string name, int value) { parameters[name] = value; }

		public void SetFloat(string name, float value) { parameters[name] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material sharedMaterial;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 1f;
		public float startWidth = 1f;
		public float endWidth;
		public int clearCount;

		public void Clear() { clearCount++; }

		// Clears the trail so it does not streak from where the object was (owner: the behaviour asking).
		public void Reset(MonoBehaviour owner) { Clear(); }
	}
}

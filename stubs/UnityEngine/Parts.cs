// Engine stand-in (UnityEngine.AudioSource, ParticleSystem, Animator, Renderer, TrailRenderer): plain parts;
// nothing is heard or drawn.

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }

		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool loop = true;

		public void Play() { Play(true); }

		public void Play(bool withChildren) { }
	}

	public class Animator : Behaviour
	{
		public void Play(string stateName) { Play(stateName, -1, 0f); }

		public void Play(string stateName, int layer, float normalizedTime) { }
	}

	public class Renderer : Component
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time = 1f;

		public void Clear() { }

		// Clears the trail so it does not streak from where the object was (owner: the behaviour asking).
		public void Reset(MonoBehaviour owner) { Clear(); }
	}
}

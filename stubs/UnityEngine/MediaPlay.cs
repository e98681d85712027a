// Stand-in for Unity's players and assets (Animator, ParticleSystem, AudioSource, AudioClip, AssetBundle, Resources, TextAsset): state only, nothing animated, emitted or heard.
using System;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// The last trigger set (stand-in only: lets the host and tests see what the game asked for).
		[field: NonSerialized] public string lastTrigger { get; private set; }

		public void SetTrigger(string name) { lastTrigger = name; }
	}

	public class ParticleSystem : Component
	{
		[SerializeField] bool m_EmissionEnabled = true;
		[NonSerialized] bool _playing;

		public bool isPlaying { get { return _playing; } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }
		public void Clear() { }

		// A view on its system, as in Unity: setting enabled on a copy writes through.
		public struct EmissionModule
		{
			readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system) { _system = system; }

			public bool enabled { get { return _system.m_EmissionEnabled; } set { _system.m_EmissionEnabled = value; } }
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[NonSerialized] bool _playing;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		[field: NonSerialized] public float time { get; set; }
		public bool isPlaying { get { return _playing; } }

		public void Play() { _playing = m_Clip != null; }
		public void Pause() { _playing = false; }
		public void Stop() { _playing = false; time = 0f; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Resources
	{
		public static void UnloadUnusedAssets() { }
	}

	public class TextAsset : Object
	{
	}
}

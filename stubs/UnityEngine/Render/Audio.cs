// Stand-in for UnityEngine (Unity engine): silent AudioSource/AudioClip; a source "plays" for its clip's length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Mute, m_Loop, m_PlayOnAwake = true;
		float started = -1f, pausedAt = -1f;
		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		float Elapsed { get { return started < 0f ? 0f : pausedAt >= 0f ? pausedAt : Time.unscaledTime - started; } }
		public bool isPlaying
		{
			get { return started >= 0f && pausedAt < 0f && m_Clip != null && (m_Loop || Elapsed < m_Clip.length); }
		}
		public float time
		{
			get { float l = m_Clip != null ? m_Clip.length : 0f; float e = Elapsed; return m_Loop && l > 0f ? e % l : System.Math.Min(e, l); }
			set { started = Time.unscaledTime - value; }
		}

		void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
		void OnDisable() { Stop(); }
		public void Play() { started = Time.unscaledTime; pausedAt = -1f; }
		public void Stop() { started = -1f; pausedAt = -1f; }
		public void Pause() { if (isPlaying) pausedAt = Elapsed; }
		public void UnPause() { if (pausedAt >= 0f) { started = Time.unscaledTime - pausedAt; pausedAt = -1f; } }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}

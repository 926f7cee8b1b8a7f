// Stand-in for UnityEngine (Unity engine): silent AudioSource/AudioClip; a source "plays" for its clip's length.
namespace UnityEngine
{
	/// <summary>
	/// Only channels and stream are ignored in this stub; Unity uses them to create the clip's
	/// sample data.
	/// </summary>
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] bool m_PlayOnAwake = true;
		float started = -1f, pausedAt = -1f;
		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		float Elapsed { get { return started < 0f ? 0f : pausedAt >= 0f ? pausedAt : Time.unscaledTime - started; } }
		public bool isPlaying
		{
			get { return started >= 0f && pausedAt < 0f && m_Clip != null && Elapsed < m_Clip.length; }
		}
		public float time
		{
			get { return System.Math.Min(Elapsed, m_Clip != null ? m_Clip.length : 0f); }
		}

		void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
		void OnDisable() { Stop(); }
		public void Play() { started = Time.unscaledTime; pausedAt = -1f; }
		public void Stop() { started = -1f; pausedAt = -1f; }
		public void Pause() { if (isPlaying) pausedAt = Elapsed; }
	}
}

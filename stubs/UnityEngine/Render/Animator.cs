// Stand-in for UnityEngine (Unity engine): Animator playing its controller's clips (first clip from 0 on enable; time += Time.deltaTime * speed).
// Host gives clips as data: new RuntimeAnimatorController { animationClips = new[] { clip } }, clip = new AnimationClip { name, length, wrapMode };
// clip.AddEvent(new AnimationEvent { time, functionName, intParameter }); clip.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0, 0, len, 10)).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only Once and Loop exist here; Unity's WrapMode also has Default, PingPong and ClampForever.
	/// </summary>
	public enum WrapMode { Once = 1, Loop = 2 }

	[Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
		// Linear between keys, held outside them.
		public float Evaluate(float t)
		{
			// Unity interpolates with each key's in and out tangents; keys here have none, so only
			// curves whose Unity tangents are straight, such as those from Linear, give the same
			// values.
			if (keys.Length == 0) return 0f;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time) {
					Keyframe a = keys[i - 1], b = keys[i];
					return b.time > a.time ? a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time) : b.value;
				}
			return keys[keys.Length - 1].value;
		}
	}

	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public int intParameter;
	}

	public class AnimationClip : Object
	{
		internal List<AnimationEvent> evts = new List<AnimationEvent>();
		internal Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		internal bool isLooping { get { return wrapMode == WrapMode.Loop; } }
		public void AddEvent(AnimationEvent e) { evts.Add(e); }
		// Curves on the animated object itself (relativePath ""): localPosition.x, .y, .z.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { curves[propertyName] = curve; }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float len;
		public int fullPathHash { get { return hash; } }
		public float length { get { return len; } }
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		AnimationClip clip;
		float time;
		bool inclusive;
		int version;

		public float speed { get; set; } = 1f;
		public float playbackTime { get { return -1f; } set { } }
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; Reset(); }
		}

		static int StringToHash(string name)
		{
			unchecked {
				uint h = 2166136261;
				foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
				return (int)h;
			}
		}
		static int FullHash(AnimationClip c) { return StringToHash("Base Layer." + c.name); }

		void OnEnable() { Reset(); }
		void Reset()
		{
			clip = m_Controller != null && m_Controller.animationClips.Length > 0 ? m_Controller.animationClips[0] : null;
			time = 0f; inclusive = true; version++;
		}

		/// <summary>
		/// The layer argument is ignored and states are matched by clip name, unlike Unity, which
		/// plays a state of the given layer when layer is not -1.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			AnimationClip c = m_Controller == null ? null : m_Controller.animationClips.FirstOrDefault(x => FullHash(x) == stateNameHash || StringToHash(x.name) == stateNameHash);
			if (c == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
			if (float.IsNegativeInfinity(normalizedTime)) { if (c == clip) return; normalizedTime = 0f; }
			clip = c; time = normalizedTime * c.length; inclusive = true; version++;
		}

		/// <summary>
		/// layerIndex is ignored; there is one layer, and its state is the current clip.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (clip == null) return new AnimatorStateInfo();
			return new AnimatorStateInfo { hash = FullHash(clip), len = clip.length };
		}

		// Ticks once per frame (the core sends Update to every Behaviour).
		void Update()
		{
			if (clip == null) return;
			float len = clip.length, from = time, to = time + Time.deltaTime * speed;
			if (!clip.isLooping) to = Math.Min(to, len);
			if (to > from) {
				int v = version;
				List<AnimationEvent> evs = clip.evts.OrderBy(e => e.time).ToList();
				for (float start = 0f; v == version; start += len) {
					foreach (AnimationEvent e in evs) {
						float at = start + e.time;
						if ((at > from || (inclusive && at >= from)) && at <= to) { Apply(e.time); Fire(e); if (v != version) return; }
					}
					if (!clip.isLooping || len <= 0f || start + len > to) break;
				}
				inclusive = false;
				time = clip.isLooping && len > 0f ? to % len : to;
			}
			Apply(time);
		}

		void Apply(float t)
		{
			if (clip.curves.Count == 0) return;
			Vector3 p = transform.localPosition;
			foreach (KeyValuePair<string, AnimationCurve> c in clip.curves) {
				float v = c.Value.Evaluate(t);
				if (c.Key == "localPosition.x") p.x = v;
				else if (c.Key == "localPosition.y") p.y = v;
				else if (c.Key == "localPosition.z") p.z = v;
			}
			transform.localPosition = p;
		}

		void Fire(AnimationEvent e) { ComponentMessages.Send(gameObject, e.functionName, e.intParameter); }
	}
}

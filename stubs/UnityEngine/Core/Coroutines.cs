// Stand-in for UnityEngine (Unity engine): coroutines and yield instructions, AsyncOperation, WWW (no network: fails at once).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Yield instructions and coroutine state for EngineHost's frame loop; a Coroutine keeps a
	/// stack of nested enumerators, and the top one is stepped.
	/// </summary>
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;
		internal Coroutine(MonoBehaviour owner, IEnumerator root) { this.owner = owner; this.root = root; stack.Push(root); }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double until;
		public WaitForSecondsRealtime(float time) { until = Time._unscaled + time; }
		public override bool keepWaiting { get { return Time._unscaled + 1e-9 < until; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string _scene;
		internal SceneManagement.LoadSceneMode _mode;
		internal bool _sync;
		Action<AsyncOperation> _completed;

		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		// A handler added after completion runs at once, as in Unity.
		public event Action<AsyncOperation> completed {
			add { if (isDone) value(this); else _completed += value; }
			remove { _completed -= value; }
		}
		internal void Finish()
		{
			isDone = true;
			progress = 1f;
			Action<AsyncOperation> c = _completed;
			_completed = null;
			try { if (c != null) c(this); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		/// <summary>
		/// Unlike Unity's WWW, no request is made: keepWaiting is false at once, error is a fixed
		/// message, text is empty and bytes has no elements.
		/// </summary>
		public WWW(string url) { this.url = url; }
		public string url { get; private set; }
		public string error { get { return "Cannot resolve destination host"; } }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public override bool keepWaiting { get { return false; } }
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	// The game imports the namespace only; there is no network here.
	public class UnityWebRequest { }
}

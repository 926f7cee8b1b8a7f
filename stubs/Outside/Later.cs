// Stand-in helper for the outside services (no vendor code): runs their callbacks on a later frame of
// the main thread, as the plug-ins' own dispatchers do, through a hidden persistent MonoBehaviour.
using System;
using System.Collections;
using UnityEngine;

namespace StandIns
{
	internal sealed class Later : MonoBehaviour
	{
		static Later runner;

		// Runs the action `frames` frames from now (at least one), in the coroutine phase of that frame.
		internal static void Run(Action action, int frames = 1)
		{
			if (runner == null) {
				var go = new GameObject("OutsideServiceCallbacks");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Later>();
			}
			runner.StartCoroutine(After(action, Math.Max(1, frames)));
		}

		static IEnumerator After(Action action, int frames)
		{
			for (int i = 0; i < frames; i++) yield return null;
			action();
		}
	}
}

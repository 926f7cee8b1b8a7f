using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The coin wheel inside CanvasRouletteDialog. The prize is drawn when the spin starts; when the wheel
// stops it closes its dialog with the result, which raises UIGameRoulette.AutoClosed.
public class Roulette : MonoBehaviour
{
	public class RouletteEventArgs : EventArgs
	{
		public int coins;
		public string runFrom { get; set; }
	}

	public const float SPIN_SECONDS = 3f;
	public const float SHOW_RESULT_SECONDS = 1f;

	// Prizes per kind, one per segment; the odds are shared by position, the big prizes rarest.
	static readonly int[] WEIGHTS = { 30, 25, 20, 14, 8, 3 };
	static readonly Dictionary<string, int[]> PRIZES = new Dictionary<string, int[]> {
		{ "main", new int[] { 10, 20, 30, 50, 100, 200 } },
		{ "main_bottom", new int[] { 20, 30, 50, 80, 150, 300 } },
		{ "shop", new int[] { 20, 30, 50, 80, 150, 300 } },
		{ "game_over", new int[] { 20, 30, 50, 80, 150, 300 } },
		{ "99balls", new int[] { 5, 10, 15, 20, 30, 50 } },
		{ "brickart", new int[] { 10, 20, 30, 50, 100, 150 } },
		{ "challenge", new int[] { 10, 20, 30, 50, 100, 150 } },
	};

	private int[] prizes;
	private int result = -1;
	private bool spinning;

	public void CreateRoulette(string kind)
	{
		if (!PRIZES.TryGetValue(kind, out prizes)) {
			prizes = PRIZES["shop"];
		}
		result = -1;
		transform.eulerAngles = Vector3.zero;
	}

	public string GetMaxName()
	{
		int max = 0;
		foreach (int p in prizes) {
			max = Mathf.Max(max, p);
		}
		return max.ToString();
	}

	public void RunRoulette()
	{
		if (spinning || prizes == null) {
			return;
		}
		spinning = true;
		result = PickIndex(WEIGHTS);
		StartCoroutine(Spin());
	}

	public EventArgs GetResultEvent()
	{
		RouletteEventArgs args = new RouletteEventArgs();
		args.coins = result >= 0 ? prizes[result] : 0;
		return args;
	}

	IEnumerator Spin()
	{
		yield return Turn(transform, prizes.Length, result);
		// Unscaled: the wheel may spin over a paused game.
		yield return new WaitForSecondsRealtime(SHOW_RESULT_SECONDS);
		spinning = false;
		if (isActiveAndEnabled) {
			GetComponentInParent<UIGameRoulette>().Close(GetResultEvent());
		}
	}

	internal static int PickIndex(int[] weights)
	{
		int total = 0;
		foreach (int w in weights) {
			total += w;
		}
		int r = UnityEngine.Random.Range(0, total);
		for (int i = 0; i < weights.Length; i++) {
			r -= weights[i];
			if (r < 0) {
				return i;
			}
		}
		return weights.Length - 1;
	}

	// Turns the wheel a few whole rounds, slowing down, so that segment `index` stops under the arrow on top.
	internal static IEnumerator Turn(Transform wheel, int segments, int index)
	{
		float from = wheel.eulerAngles.z % 360f;
		float to = 360f * 4 + index * 360f / segments;
		float t = 0f;
		while (t < SPIN_SECONDS) {
			t += Time.unscaledDeltaTime;
			float k = 1f - Mathf.Pow(1f - Mathf.Clamp01(t / SPIN_SECONDS), 3f);
			wheel.eulerAngles = new Vector3(0f, 0f, Mathf.Lerp(from, to, k));
			yield return null;
		}
	}
}

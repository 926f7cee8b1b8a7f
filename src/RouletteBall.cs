/*
 * Builds a weighted draw over the balls BallsManager lists and spins the wheel to the one drawn.
 * CreateRoulette keeps each gacha ball whose grade has a weight, with ballIds and weights kept in
 * step by index; RunRoulette then draws an index with Roulette.PickIndex and turns the wheel with
 * Roulette.Turn, one segment per kept ball. RunRoulette does nothing while a spin runs or when no
 * ball was kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The ball wheel inside CanvasRouletteBallDialog: draws one of the gacha balls (rarer grades less often)
// and, when the wheel stops, hands the result to UIGameRouletteBall.OnRouletteFinish, which charges and grants.
public class RouletteBall : MonoBehaviour
{
	public class RouletteEventArgs : EventArgs
	{
		public int rewardedBallId;
	}

	/// <summary>
	/// With one ball of each grade the weights total 33, so a normal comes up 20 times in 33 and a
	/// legendary once.
	/// </summary>
	static readonly Dictionary<string, int> GRADE_WEIGHTS = new Dictionary<string, int> {
		{ BallsManager.BallInfo.NORMAL, 20 },
		{ BallsManager.BallInfo.UNIQUE, 8 },
		{ BallsManager.BallInfo.EPIC, 4 },
		{ BallsManager.BallInfo.LEGENDARY, 1 },
	};

	private List<int> ballIds = new List<int>();
	private int[] weights;
	private int result = -1;
	private bool spinning;

	public void CreateRoulette(string kind)
	{
		ballIds.Clear();
		List<int> w = new List<int>();
		foreach (BallsManager.BallInfo info in BallsManager.Instance.GetBalls()) {
			int weight;
			if (info.getWay == BallsManager.BallInfo.WAY_GACHA_BALL && GRADE_WEIGHTS.TryGetValue(info.grade, out weight)) {
				ballIds.Add(info.id);
				w.Add(weight);
			}
		}
		weights = w.ToArray();
		result = -1;
		transform.eulerAngles = Vector3.zero;
	}

	public void RunRoulette()
	{
		if (spinning || ballIds.Count == 0) {
			return;
		}
		spinning = true;
		result = Roulette.PickIndex(weights);
		StartCoroutine(Spin());
	}

	public EventArgs GetResultEvent()
	{
		RouletteEventArgs args = new RouletteEventArgs();
		args.rewardedBallId = result >= 0 ? ballIds[result] : 0;
		return args;
	}

	IEnumerator Spin()
	{
		yield return Roulette.Turn(transform, ballIds.Count, result);
		spinning = false;
		if (isActiveAndEnabled) {
			GetComponentInParent<UIGameRouletteBall>().OnRouletteFinish(GetResultEvent());
		}
	}
}

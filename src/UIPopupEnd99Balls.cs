/*
 * Animates the end-of-round result for the 99-balls stage: a score counter and slider count up
 * from the remainder of the start score toward the session's final score, pausing at each multiple
 * of ScoreFor99Balls.SCORE_BOUND to play particle effects and raise a multiplier label.
 * FixedUpdate drives the count through IncreaseProgress, and the flags IsProgressStopped and
 * IsProgressDone gate it while the effect and reward coroutines run. When the count ends and the
 * score holds at least one bound, a roulette dialog opens, and its AutoClosed event exchanges the
 * score for coins and resets the labels. The buttons leave through an interstitial ad, either into
 * another game or to the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RaldaNo;

public class UIPopupEnd99Balls : MonoBehaviour
{
	private Transform _ButtonAds;
	private Transform _ButtonRoulette;

	public Slider slider;
	public Text scoreProgress;
	public Text scoreBound;
	public GameObject unitMultiple;
	public Text multiple;
	public Button BtnGame;

	/// <summary>
	/// Minimum fixed time, in seconds, between two counter steps; delta starts at this value so the
	/// very first fixed step already counts.
	/// </summary>
	private const float UPDATE_SPEED = 0.01f;

	private int startScore;
	private int sessionScore;
	private int finalScore;
	private int progress;
	/// <summary>
	/// Next multiple of SCORE_BOUND the counter must reach before it pauses for an effect.
	/// </summary>
	private int progressNextBound;
	private int iMultiple;
	/// <summary>
	/// IsProgressDone ends counting for good once the final score is shown, while IsProgressStopped
	/// pauses it only while AsyncShowEffect runs.
	/// </summary>
	private bool IsProgressDone;
	private bool IsProgressStopped;

	// Achivment
	public GameObject AchivementEffectPref;

	// Data
	ISessionScore score;
	// Time delta for update UI
	float delta = UPDATE_SPEED;

	void Awake()
	{
		GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
	}

	void Start()
	{
		score = GameDirector.Instance.stage99balls.GetSessionScore();
		UpdateScoreUI();

		//** Progress
		startScore = score.GetStartScore();
		sessionScore = score.GetSessionScore();
		finalScore = score.GetScore();

		// Only the part above the last whole bound is carried over, so the bar starts partway into
		// the current bound.
		progress = startScore % ScoreFor99Balls.SCORE_BOUND;
		progressNextBound = GetScoreNextBound(progress);
	}

	// Progress
	void FixedUpdate()
	{
		// Time.deltaTime inside FixedUpdate is the fixed timestep, so delta accumulates fixed time
		// between steps.
		if (!IsProgressDone && !IsProgressStopped && delta >= UPDATE_SPEED && progress <= finalScore)
		{
			delta = 0;

			UpdateScoreUI();

			// Reached the next bound
			if (progress >= progressNextBound)
			{
				// Counting pauses until AsyncShowEffect clears this flag; that coroutine runs on
				// GameDirector, and with no effect prefab it finishes at once and clears the flag
				// before the next line.
				IsProgressStopped = true;
				GameDirector.Instance.StartCoroutine(AsyncShowEffect());

				// progress equals the old bound here, so this yields the following multiple, e.g.
				// SCORE_BOUND becomes 2 × SCORE_BOUND.
				progressNextBound = GetScoreNextBound(progress);

				if (unitMultiple != null)
				{
					unitMultiple.SetActive(true);

					if (multiple != null)
					{
						multiple.text = "x" + (++iMultiple);
					}
				}
			}

			// Reached the final score
			if (progress >= finalScore)
			{
				IsProgressDone = true;
				GameDirector.Instance.StartCoroutine(AsyncCheckReward());
			}

			// The increment comes after the checks, so the text updated above shows the value from
			// before this step while the slider below shows the value after it.
			IncreaseProgress();

			// Update slider's value
			if (slider != null)
			{
				// Only the fraction inside the current bound is shown, so the slider wraps to zero
				// at each multiple.
				int temp = progress % ScoreFor99Balls.SCORE_BOUND;
				int bound = ScoreFor99Balls.SCORE_BOUND;
				slider.value = (float)temp / bound;
			}
		}

		delta += Time.deltaTime;
	}

	/// <summary>
	/// Chooses one tick's step: fast far from the targets, 1 near them. With finalScore 1000 and no
	/// bound nearby: +14 below 700, +7 from 700 to 899, then +1. Within 30 of finalScore or the
	/// next bound it is always 1, and since a larger step overshoots its threshold by at most 13,
	/// the counter lands exactly on each bound and on finalScore.
	/// </summary>
	void IncreaseProgress()
	{
		if (progress >= (finalScore - 30)
			|| progress >= (progressNextBound - 30))
		{
			progress += 1;
		}
		else if (progress < (int)((float)finalScore * 0.7f))
		{
			progress += 14;
		}
		else if (progress < (finalScore - 100))
		{
			progress += 7;
		}
		else
		{
			progress += 1;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name) && !GameDirector.Instance.IsLoadingSomething())
			{
				OnClickClose();
			}
		}
	}

	// Checking Rewared
	IEnumerator AsyncCheckReward()
	{
		yield return new WaitForSeconds(0.5f);
		CheckReward();
	}

	// Show the effects of progress step
	IEnumerator AsyncShowEffect()
	{
		if (AchivementEffectPref != null)
		{
			// Running 3 times
			for (int i = 0; i < 3; i++)
			{
				AchivementEffectPref.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "OverDialogs";
				var sysList = AchivementEffectPref.GetComponentsInChildren<ParticleSystem>();
				foreach (var sys in sysList)
				{
					sys.GetComponent<Renderer>().sortingLayerName = "OverDialogs";
				}

				// Count of effect at the same time
				int countSametime = Random.Range(1, 4); // 1 ~ 3 times
				for (int index = 0; index < countSametime; index++)
				{
					// x lies in [-0.8, 0.8] × extents.x and y in [0, 0.8] × extents.y of the play
					// area, measured from the world origin.
					Vector2 pos = new Vector2(
						GameDirector.Instance.playgroundSetting.boundPlayArea.extents.x * (Random.value * 2 - 1),
						GameDirector.Instance.playgroundSetting.boundPlayArea.extents.y * Random.value

					) * 0.8f;

					CreatePrefUntil(AchivementEffectPref, pos, 1f);
				}

				// A random gap of up to 0.3 s separates the three rounds, and the counter stays
				// paused through all of them.
				yield return new WaitForSeconds(Random.value * 0.3f);
			}
		}

		//** Reset settings
		IsProgressStopped = false;
	}

	/// <summary>
	/// Spawns obj at pos and removes it after time seconds; a time of 0 falls back to the
	/// Animator's playbackTime when that is positive. The removal coroutine runs on this component,
	/// so Unity stops it if this dialog is destroyed or disabled.
	/// </summary>
	public void CreatePrefUntil(GameObject obj, Vector2 pos, float time)
	{
		if (obj == null)
		{
			return;
		}

		//** Waiting animation finished
		if (time == 0)
		{
			Animator anim = obj.GetComponent<Animator>();
			if (anim != null && anim.playbackTime > 0)
			{
				time = anim.playbackTime;
			}
		}

		StartCoroutine(RemoveGameObjectAfter(obj, pos, time));
	}

	IEnumerator RemoveGameObjectAfter(GameObject obj, Vector2 pos, float time)
	{
		var effect = Instantiate(obj, pos, Quaternion.identity) as GameObject;

		// Play sound (optional)
		AudioSource audio = effect.GetComponent<AudioSource>();
		if (audio != null && !GameDirector.Instance.asset.isSoundOff)
		{
			audio.Play();

			// change removing time
			if (time < audio.time)
			{
				time = audio.time;
			}
		}

		// Wating
		yield return new WaitForSeconds(time);

		Destroy(effect);
	}

	//******************************************************************

	int GetScoreNextBound(int prog)
	{
		// Smallest multiple of SCORE_BOUND strictly above prog: both 0 and SCORE_BOUND - 1 give
		// SCORE_BOUND, and SCORE_BOUND itself gives twice that.
		int bound = prog / ScoreFor99Balls.SCORE_BOUND;
		bound += 1;
		return bound * ScoreFor99Balls.SCORE_BOUND;
	}

	//******************************************
	// Update UI elements by Data

	// Set all UI elements with scores
	void UpdateScoreUI()
	{
		if (score != null)
		{
			if (scoreProgress != null)
			{
				scoreProgress.text = progress.ToString();
			}
			if (scoreBound != null)
			{
				scoreBound.text = "/ " + progressNextBound.ToString();
			}
		}
	}



	// Try roulette if possible
	void CheckReward()
	{
		if (IsReward())
		{
			TryRollette();
		}
	}

	bool IsReward()
	{
		if (score == null)
		{
			return false;
		}
		return score.GetScore() >= ScoreFor99Balls.SCORE_BOUND;
	}

	int GetRewardCount()
	{
		if (score == null)
		{
			return 0;
		}
		// Integer division, e.g. a score of 2.5 × SCORE_BOUND counts as 2.
		return score.GetScore() / ScoreFor99Balls.SCORE_BOUND;
	}

	//*******************************************
	// Actions

	void Close()
	{
		OnClickMain();
	}
	void CloseAndStart()
	{
		GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);

		OnClosed(System.EventArgs.Empty);
	}

	public void OnClickClose()
	{
		GameDirector.Instance.PlaySoundButtonClick();

		Close();
	}

	// Opens as_GameRoulette
	void TryRollette()
	{
		GameObject candidateGO = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog", true);
		var rouletteDialog = candidateGO.GetComponent<UIGameRoulette>();
		rouletteDialog.runFrom = "99balls";
		rouletteDialog.AutoClosed += new System.EventHandler(OnRouletteAutoClosed);
		rouletteDialog.SetRouletteStartAvailable(false);
		rouletteDialog.rouletteKind = "99balls";
	}

	void OnRouletteAutoClosed(object sender, System.EventArgs e)
	{
		// The cast requires the roulette to raise AutoClosed with Roulette.RouletteEventArgs; any
		// other EventArgs type throws InvalidCastException.
		Roulette.RouletteEventArgs arg = (Roulette.RouletteEventArgs)e;
		int earnCoins = arg.coins;
		string from = arg.runFrom;

		GameDirector.Instance.asset.Exchange99BallsScoreToCoin(earnCoins, GetRewardCount(), "99balls");

		// After the exchange, the labels show only the remainder below one bound against
		// SCORE_BOUND; only the text is refreshed here, because the counting step no longer runs
		// once IsProgressDone is set.
		progress = finalScore % ScoreFor99Balls.SCORE_BOUND;
		progressNextBound = (int)ScoreFor99Balls.SCORE_BOUND;
		UpdateScoreUI();
	}

	public void OnClickGame()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		AdsManager.Instance.ShowInterstitial(AdsPosition.INTERSTITIAL_DIALOG_RESULT_99BALLS, "99balls_result",
		() =>
		{
			CloseAndStart();
		});
		// Disabled right away so a second tap cannot queue another ad.
		BtnGame.interactable = false;
	}

	/************************************************************/
	public event System.EventHandler Closed;
	public virtual void OnClosed(System.EventArgs e)
	{
		if (Closed != null)
			Closed(this, e);
	}

	public void OnClickMain()
	{
		GameDirector.Instance.stage99balls.EndGame("gameover");

		AdsManager.Instance.ShowInterstitial(AdsPosition.INTERSTITIAL_DIALOG_RESULT_99BALLS, "99balls_result",
		() =>
		{
			ExitGame();
		});
		BtnGame.interactable = false;
	}

	void ExitGame()
	{
		GameDirector.Instance.LoadScene("main");
	}
}

/*
 * Shows the result of an image-mode stage: a slider fills from zero toward the final score, mapped
 * piecewise so the three star scores from ScoreForImageMode fall at 25%, 50% and 75% of the bar,
 * and the star images on the matching indicators turn yellow as the fill passes them. Start
 * computes the bounds, the slider target and whether Next is allowed. FixedUpdate advances the
 * fill and, at 75%, starts an effect and a reward check. A reward opens a roulette at most once,
 * and the Next, Retry and main buttons defer to it before showing an interstitial ad and then
 * restarting or leaving to the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RaldaNo;

public class UIPopupEndImageMode : MonoBehaviour
{
	private Transform _ButtonAds;
	private Transform _ButtonRoulette;

	public Slider slider;
	public Text stageText;
	public Text scoreBound;
	public GameObject unitIndicator3;
	public GameObject unitIndicator2;
	public GameObject unitIndicator1;
	public Button BtnNext;
	public Button BtnRetry;
	public Button BtnClose;

	private float targetValue;
	/// <summary>
	/// Fill added per fixed step as a fraction of the bar, so each 0.25-wide star band takes six or
	/// seven steps.
	/// </summary>
	private const float DEFAULT_DELTA = 0.04f;
	/// <summary>
	/// Seconds of fixed time that must build up before FixedUpdate redraws the slider and runs its
	/// checks; the fill itself advances on every step.
	/// </summary>
	private const float UPDATE_SPEED = 0.03f;

	private int startScore;
	private int finalScore;
	/// <summary>
	/// A 0 to 1 fill of the bar, not a score; the star bound fields below hold scores.
	/// </summary>
	private float progress;
	private int progressStar3Bound;
	private int progressStar1Bound;
	private int progressStar2Bound;
	/// <summary>
	/// Fractions of the bar where the indicators are placed and the stars light up; they match the
	/// 25, 50 and 75 breakpoints in ConvertProgressToSlider.
	/// </summary>
	private const float Star1Bound = 0.25f;
	private const float Star2Bound = 0.5f;
	private const float Star3Bound = 0.75f;
	private bool IsProgressDone;
	private bool IsProgressStopped;

	// Stars
	public Sprite starYellow;

	// Achivment
	public GameObject AchivementEffectPref;

	// Data
	ISessionScore score;
	// Time delta for update UI
	float delta = UPDATE_SPEED;
	// Interval of slider update
	float speed = UPDATE_SPEED;
	float progressDelta = DEFAULT_DELTA;

	void Awake()
	{
		// for UI camera
		GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

		// The stage index is zero-based, so index 0 is shown as stage 1.
		stageText.text = RaldaNo.Lang.MText.GetStr("mode_common_stage") + " " + (GameDirector.Instance.stage99balls.currentImageModeStageIndex + 1);
	}

	void Start()
	{
		score = GameDirector.Instance.stage99balls.GetSessionScore();
		int stage = GameDirector.Instance.stage99balls.currentImageModeStageIndex;

		//** Progress
		startScore = 0;
		finalScore = score.GetScore();

		progress = 0;

		progressStar1Bound = ScoreForImageMode.GetBound(stage, 1);
		progressStar2Bound = ScoreForImageMode.GetBound(stage, 2);
		progressStar3Bound = ScoreForImageMode.GetBound(stage, 3);

		// Buttons available
		bool enableNext = ScoreForImageMode.IsEnableNext(stage, finalScore);
		// Next is enabled and white only when ScoreForImageMode allows it for this stage and
		// score; otherwise it is disabled and grey.
		if(enableNext){
			transform.Find("ButtonNext").GetComponent<Button>().interactable = true;
			transform.Find("ButtonNext").GetComponent<Button>().image.color = Color.white;
		}else{
			transform.Find("ButtonNext").GetComponent<Button>().interactable = false;
			transform.Find("ButtonNext").GetComponent<Button>().image.color = Color.gray;
		}

		//*****************************************************
		// Indicator

		// absolute default bounds
		if (slider != null)
		{
			// The slider's left and right offsets serve as its horizontal span, and each indicator
			// keeps its y but moves to its star fraction of that span, e.g. offsets 0 and 400 put
			// the markers at 100, 200 and 300.
			float min = slider.transform.GetComponent<RectTransform>().offsetMin.x;
			float max = slider.transform.GetComponent<RectTransform>().offsetMax.x;

			float star3 = min + (max - min) * Star3Bound;
			float star2 = min + (max - min) * Star2Bound;
			float star1 = min + (max - min) * Star1Bound;

			// Move indicator. bound marker's local pos is left bound
			if (unitIndicator3 != null)
			{
				unitIndicator3.transform.localPosition = new Vector2(star3, unitIndicator3.transform.localPosition.y);
			}

			if (unitIndicator2 != null)
			{
				unitIndicator2.transform.localPosition = new Vector2(star2, unitIndicator2.transform.localPosition.y);
			}

			if (unitIndicator1 != null)
			{
				unitIndicator1.transform.localPosition = new Vector2(star1, unitIndicator1.transform.localPosition.y);
			}
		}

		// This is the fill for the final score; the slider stops moving once progress reaches it.
		targetValue = ConvertProgressToSlider(finalScore);
	}

	// Progress
	void FixedUpdate()
	{
		// Runs on every fixed step before the time gate, so the fill and stars advance at 0.04 per
		// step while the slider and checks below run only when delta allows.
		IncreaseProgress();

		if (!IsProgressDone && delta >= speed && progress <= targetValue)
		{
			delta = 0;

			// Here IsProgressStopped only marks that the third star has been handled, and nothing
			// clears it, so the effect and reward check start once.
			if (progress >= Star3Bound && !IsProgressStopped)
			{
				IsProgressStopped = true;
				GameDirector.Instance.StartCoroutine(AsyncShowEffect());

				// The reward check runs half a second later; because IsGetReward is set when a
				// roulette opens, a button that has already opened it makes this check do nothing.
				GameDirector.Instance.StartCoroutine(AsyncCheckReward());
			}

			if (progress >= targetValue)
			{
				IsProgressDone = true;
			}

			// Update slider
			if (slider != null)
			{
				slider.value = progress;
			}
		}

		delta += Time.deltaTime;
	}

	/// <summary>
	/// Maps a score to a 0 to 1 fill that is linear inside each star band, each band taking a
	/// quarter of the bar. With bounds 100, 200 and 400, a score of 150 gives 25 + 25 × 50 / 100 =
	/// 37.5, returned as 0.375, and 300 gives 50 + 25 × 100 / 200 = 62.5, or 0.625. Above the third
	/// bound, the last quarter uses 100 as the score ceiling.
	/// </summary>
	float ConvertProgressToSlider(float progress)
	{
		// The parameter hides the progress field, so the field is not read in this method.
		float prog = progress;
		float maxValue = 100;

		// 0~25(stage1), 25~50(stage2), 50~75(stage3), 75~100(beyond)
		float result1 = 25;
		float result2 = 50;
		float result3 = 75;

		float converted = 0;
		if (prog < progressStar1Bound)
		{
			converted = result1 * prog / progressStar1Bound;
		}
		else if (prog < progressStar2Bound)
		{
			converted = result1 + (result2 - result1) * (prog - progressStar1Bound) / (progressStar2Bound - progressStar1Bound);
		}
		else if (prog < progressStar3Bound)
		{
			converted = result2 + (result3 - result2) * (prog - progressStar2Bound) / (progressStar3Bound - progressStar2Bound);
		}
		else
		{
			converted = result3 + (maxValue - result3) * (prog - progressStar3Bound) / (maxValue - progressStar3Bound);
		}

		return converted / maxValue;
	}

	/// <summary>
	/// Adds one step of fill; only when starYellow is assigned is the fill clamped to targetValue
	/// and are the stars lit.
	/// </summary>
	void IncreaseProgress()
	{
		progress += progressDelta;

		if(starYellow == null){
			return;
		}

		if (progress >= targetValue)
		{
			progress = targetValue;
		}

		// Stars
		if (progress >= Star3Bound)
		{
			Image star1 = unitIndicator3.transform.Find("ImageStar1").GetComponent<Image>();
			star1.sprite = starYellow;
			Image star2 = unitIndicator3.transform.Find("ImageStar2").GetComponent<Image>();
			star2.sprite = starYellow;
			Image star3 = unitIndicator3.transform.Find("ImageStar3").GetComponent<Image>();
			star3.sprite = starYellow;
		}
		else if (progress >= Star2Bound)
		{
			Image star1 = unitIndicator2.transform.Find("ImageStar1").GetComponent<Image>();
			star1.sprite = starYellow;
			Image star2 = unitIndicator2.transform.Find("ImageStar2").GetComponent<Image>();
			star2.sprite = starYellow;
		}
		else if (progress >= Star1Bound)
		{
			Image star1 = unitIndicator1.transform.Find("ImageStar1").GetComponent<Image>();
			star1.sprite = starYellow;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape acts as the close button, which here goes through OnClickMain, but only while
			// this dialog is on top and nothing is loading.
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
			// Running 2 times
			for (int i = 0; i < 2; i++)
			{
				// The sorting layer is set on the prefab asset, so the spawned copies draw above
				// dialogs.
				AchivementEffectPref.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "OverDialogs";
				var sysList = AchivementEffectPref.GetComponentsInChildren<ParticleSystem>();
				foreach (var sys in sysList)
				{
					sys.GetComponent<Renderer>().sortingLayerName = "OverDialogs";
				}

				// Count of effect at the same time
				int countSametime = Random.Range(2, 3);
				// The integer Random.Range excludes its upper bound of 3, so each of the two
				// rounds spawns exactly two effects.
				for (int index = 0; index < countSametime; index++)
				{
					Vector2 pos = new Vector2(
						GameDirector.Instance.playgroundSetting.boundPlayArea.extents.x * (Random.value * 2 - 1),
						GameDirector.Instance.playgroundSetting.boundPlayArea.extents.y * Random.value
					) * 0.8f;

					CreatePrefUntil(AchivementEffectPref, pos, 1f);
				}

				yield return new WaitForSeconds(Random.value * 0.3f);
			}
		}
	}

	public void CreatePrefUntil(GameObject obj, Vector2 pos, float time)
	{
		if (obj == null)
		{
			return;
		}

		//** Waiting animation finished
		if (time == 0)
		{
			// A time of 0 falls back to the prefab Animator's playbackTime when that is positive.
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

	// Try roulette if possible
	bool CheckReward(System.Action callback = null)
	{
		// The roulette opens only the first time a reward is due, because IsGetReward then makes
		// later checks false; a true result tells the caller to stop, and callback continues the
		// flow after the roulette closes.
		bool isReward = IsReward() && !IsGetReward;

		if (isReward)
		{
			TryRollette(callback);
			IsGetReward = true;
		}

		return isReward;
	}

	bool IsReward()
	{
		if (score == null)
		{
			return false;
		}

		int stage = GameDirector.Instance.stage99balls.currentImageModeStageIndex;
		// Whether a reward is due is decided by ScoreForImageMode from the current stage and the
		// total score.
		return ScoreForImageMode.IsEnableReward(stage, score.GetScore());
	}

	int GetRewardCount()
	{
		if (score == null)
		{
			return 0;
		}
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
		GameDirector.Instance.stage99balls.EndGame("gameover");
		GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);

		OnClosed(System.EventArgs.Empty);
	}

	// Opens as_GameRoulette
	System.Action RewardCallback;
	/// <summary>
	/// Set by CheckReward so that the roulette is offered at most once per dialog, while
	/// RewardCallback holds the action to run after the roulette closes.
	/// </summary>
	bool IsGetReward = false;

	void TryRollette(System.Action callback = null)
	{
		GameObject candidateGO = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog", true);
		var rouletteDialog = candidateGO.GetComponent<UIGameRoulette>();
		// runFrom and rouletteKind are set only in the brickart and challenge modes; in any other
		// mode the roulette keeps its own values.
		if (GameDirector.Instance.GameMode == "brickart")
		{
			rouletteDialog.runFrom = "brickart";
			rouletteDialog.rouletteKind = "brickart";
		}
		else if (GameDirector.Instance.GameMode == "challenge")
		{
			rouletteDialog.runFrom = "challenge";
			rouletteDialog.rouletteKind = "challenge";
		}

		rouletteDialog.AutoClosed += new System.EventHandler(OnRouletteAutoClosed);
		rouletteDialog.SetRouletteStartAvailable(false);
		RewardCallback = callback;
	}

	void OnRouletteAutoClosed(object sender, System.EventArgs e)
	{
		// The cast requires the roulette to raise AutoClosed with Roulette.RouletteEventArgs.
		Roulette.RouletteEventArgs arg = (Roulette.RouletteEventArgs)e;
		int earnCoins = arg.coins;
		string from = arg.runFrom;
		
		GameDirector.Instance.asset.EarnImageModeCoin(earnCoins);

		// Coins are credited before the stored callback runs; for Next, that callback is GoNext.
		if (RewardCallback != null)
		{
			RewardCallback();
		}
	}

	public void OnClickClose()
	{
		GameDirector.Instance.PlaySoundButtonClick();

		Close();
	}

	public void OnClickOneMoreRound()
	{

	}

	public void OnClickNext()
	{
		GameDirector.Instance.PlaySoundButtonClick();

		// The buttons are disabled before the reward check, so they stay off while the roulette is
		// open; if it opens, GoNext runs from its close callback instead of here.
		BtnRetry.interactable = false;
		BtnNext.interactable = false;
		BtnClose.interactable = false;

		// 보너스 룰렛 체크
		if(CheckReward(GoNext)) return;

		GoNext();
	}

	void GoNext()
	{
		// The stage index advances before the ad is shown, not in its callback.
		GameDirector.Instance.stage99balls.currentImageModeStageIndex += 1;

		// This ad position with an empty tag is used for modes other than brickart and challenge.
		AdsPosition adsPosition = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC;
		string tag = string.Empty;
		if (GameDirector.Instance.GameMode == "brickart")
		{
			adsPosition = AdsPosition.INTERSTITIAL_DIALOG_RESULT_BRICKART;
			tag = "brickart_result";
		}
		else if (GameDirector.Instance.GameMode == "challenge")
		{
			adsPosition = AdsPosition.INTERSTITIAL_DIALOG_RESULT_CHALLENGE;
			tag = "challenge_result";
		}
		AdsManager.Instance.ShowInterstitial(adsPosition, tag,
		() =>
		{
			CloseAndStart();
		});
	}

	public void OnClickRetry()
	{
		// If the reward roulette opens, Retry returns with the buttons still enabled; a second
		// press finds IsGetReward set, so it goes on to the ad and restarts the same stage index.
		GameDirector.Instance.PlaySoundButtonClick();

		// 보너스 룰렛 체크
		if(CheckReward()) return;

		BtnRetry.interactable = false;
		BtnNext.interactable = false;
		BtnClose.interactable = false;
		AdsPosition adsPosition = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC;
		string tag = string.Empty;
		if (GameDirector.Instance.GameMode == "brickart")
		{
			adsPosition = AdsPosition.INTERSTITIAL_DIALOG_RESULT_BRICKART;
			tag = "brickart_result";
		}
		else if (GameDirector.Instance.GameMode == "challenge")
		{
			adsPosition = AdsPosition.INTERSTITIAL_DIALOG_RESULT_CHALLENGE;
			tag = "challenge_result";
		}
		AdsManager.Instance.ShowInterstitial(adsPosition, tag,
		() =>
		{
			CloseAndStart();
		});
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
		// EndGame runs before the reward check on every press; if the roulette opens, the buttons
		// stay enabled, and a later press loads the main scene after the ad.
		GameDirector.Instance.stage99balls.EndGame("gameover");

		// 보너스 룰렛 체크
		if(CheckReward()) return;

		BtnRetry.interactable = false;
		BtnNext.interactable = false;
		BtnClose.interactable = false;
		AdsPosition adsPosition = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC;
		string tag = string.Empty;
		if (GameDirector.Instance.GameMode == "brickart")
		{
			adsPosition = AdsPosition.INTERSTITIAL_DIALOG_RESULT_BRICKART;
			tag = "brickart_result";
		}
		else if (GameDirector.Instance.GameMode == "challenge")
		{
			adsPosition = AdsPosition.INTERSTITIAL_DIALOG_RESULT_CHALLENGE;
			tag = "challenge_result";
		}
		AdsManager.Instance.ShowInterstitial(adsPosition, tag,
		() =>
		{
			ExitGame();
		});
	}

	void ExitGame()
	{
		GameDirector.Instance.LoadScene("main");
	}
}

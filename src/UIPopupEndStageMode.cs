/*
 * Drives the end-of-stage result popup for stage mode. Start reads the session score, the star
 * bounds and the star-coin tier table, then sets up the next button, the score or fail text and
 * the coin tier. After a 0.5 s delay, FixedUpdate animates two sliders: one fills toward the
 * earned star count, the other toward the share of the current coin tier already banked. Update
 * watches the remaining stars to unlock the coin button. The button handlers end the session and
 * show an interstitial ad, which then either raises Closed or loads the main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RaldaNo.Lang;
using RaldaNo.Util;
using System;

using System.Collections;

public class UIPopupEndStageMode : MonoBehaviour
{
    private Transform _ButtonAds;
    private Transform _ButtonRoulette;
    private Transform _ButtonReward;
    private Transform _TextCoin;
    private Transform _TextScore;
    private Transform _TextFail;

    
    public Slider slider;
    public Slider slider_reward;
    public Text stageText;
    public Text scoreBound;
    public GameObject unitIndicator3;
    public GameObject unitIndicator2;
    public GameObject unitIndicator1;
    
    public Button BtnNext;
    public Button BtnRetry;
    public Button BtnClose;
    
    /// <summary>
    /// Coin count read from the table row of the tier being claimed, and the amount shown by the
    /// reward effect.
    /// </summary>
    private int starCoin;
    /// <summary>
    /// Stars needed to cross the current coin tier, computed as nextKey minus prevKey of the tier
    /// row; it is the denominator of the coin slider target.
    /// </summary>
    private int starMax;
    private CsvData starCoinData;

    /// <summary>
    /// Recomputed on every animation step from RemainStar / starMax, so the coin bar follows stars
    /// as they are banked or spent.
    /// </summary>
    private float targetValue_reward;
    private float progress_reward = 0f;
    private float progressDelta_reward = 0.04f;
    private bool IsProgressDone_reward = false;

    /// <summary>
    /// End point of the star slider: 1, 0.7 or 0.3 for 3, 2 or 1 stars. It stays 0 for any other
    /// star amount, so the star bar does not move.
    /// </summary>
    private float targetValue;
    private const float DEFAULT_DELTA = 0.04f;
    private const float UPDATE_SPEED = 0.03f;
    /// <summary>
    /// Seconds since the matching slider was last written; a write happens only once this reaches
    /// UPDATE_SPEED (0.03 s).
    /// </summary>
    private float delta_reward = UPDATE_SPEED;
	private float delta = UPDATE_SPEED;
    private float speed = UPDATE_SPEED;
    private bool isEndRewardStar = false;

    //ScoreBoundInfo
    private int stageIndex;
    private int startScore;
    private int finalScore;
    private int goalScore;
    private int starAmount;

    //For Slider Animation
    private float progressDelta = 0.04f;
    private float progress = 0f;
    private int progressStar3Bound;
    private int progressStar1Bound;
    private int progressStar2Bound;
    /// <summary>
    /// Slider fractions at which one, two and three stars light up. Star1Bound is also reused as
    /// the upper limit of the random pause between celebration bursts.
    /// </summary>
    private const float Star1Bound = 0.3f;
    private const float Star2Bound = 0.7f;
    private const float Star3Bound = 1.0f;
    private bool IsProgressDone = false;
    /// <summary>
    /// Latch so the three-star celebration is started only once.
    /// </summary>
    private bool IsProgressStopped = false;
	/// <summary>
	/// Set by StarEffectStart; until then UpdateEffect returns at once, so both bars hold still for
	/// the first half second.
	/// </summary>
	private bool StartEffect = false;

    //For Star Image
    public Sprite starYellow;

	//For Unit Achived Effect
	public GameObject AchivementEffectPref;

    public UIPopupEndStageMode()
    {
    }


    private void Awake()
    {
        // A camera-space canvas needs a camera to render; this looks up the object named "Main
        // Camera", and the call chain throws if there is none.
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        //Initial StageNumber Display
        stageText.text = MText.GetStr("main_button_stage") + " " + GameDirector.Instance.stagestage.stage;
    }

    private IEnumerator StarEffectStart()
    {
        yield return new WaitForSeconds (0.5f);
        StartEffect = true;
    }
    
    private void Start()
    {
        //Star UI animation
        StartCoroutine(StarEffectStart());

        //Set ScoreBound Info to UI
        score = GameDirector.Instance.stagestage.GetSessionScore();
        stageIndex = GameDirector.Instance.stagestage.CurrentStageModeStageIndex; 
        startScore = 0;
        finalScore = score.GetScore();
        // The session's start score serves as the goal passed to IsEnableNext together with the
        // final score.
        goalScore = GameDirector.Instance.stagestage.GetSessionScore().GetStartScore();
        
        progress = 0f;
        progress_reward = 0f;

       // Score thresholds for one, two and three stars of this stage, read by
       // ConvertProgressToSlider.
       progressStar1Bound = ScoreForStageMode.GetBound(stageIndex, 1);
       progressStar2Bound = ScoreForStageMode.GetBound(stageIndex, 2);
       progressStar3Bound = ScoreForStageMode.GetBound(stageIndex, 3);

        //Set skip stage button
        bool isClear = ScoreForStageMode.IsEnableNext(stageIndex, finalScore, goalScore) && GameDirector.Instance.stagestage.CurrentStageModeStarAmount > 0;
        // Next is enabled when a later stage is already unlocked (StageMaxStageIndex above this
        // index) or when this run cleared the stage with at least one star. For example, index 4
        // with a max of 6 enables it even on a fail.
        if (GameDirector.Instance.asset.StageMaxStageIndex > stageIndex || isClear)
        {
            transform.Find("ButtonNext").GetComponent<Button>().interactable = true;
            transform.Find("ButtonNext").GetComponent<Button>().image.color = Color.white;
        }
        else
        {
            transform.Find("ButtonNext").GetComponent<Button>().interactable = false;
            transform.Find("ButtonNext").GetComponent<Button>().image.color = Color.grey;
        }

        // Looked up by hierarchy path under this popup.
        _ButtonReward = transform.Find("RewardCoinContainer/ButtonReward");
        _TextCoin = transform.Find("RewardCoinContainer/TextCoin");
        _TextScore = transform.Find("TextScore");
        _TextFail = transform.Find("TextFail");
        
        GameDirector.UpdateUIText(_ButtonReward.Find("Text"), MText.GetStr("stagemap_button"));
        GameDirector.UpdateUIText(_TextScore, finalScore.ToString("N0"));
        GameDirector.UpdateUIText(_TextFail, MText.GetStr("gameend_popup_fail"));

        if (isClear)
        {
            _TextFail.gameObject.SetActive(false);
            _TextScore.gameObject.SetActive(true);
        }
        else
        {
            // On a fail the coin bar starts full and the star rows are hidden;
            // IncreaseProgress_reward clamps the bar down to the tier share on its first step.
            progress_reward = 1f;
            _TextFail.gameObject.SetActive(true);
            _TextScore.gameObject.SetActive(false);

            transform.Find("UnitStar1").gameObject.SetActive(false);
            transform.Find("UnitStar2").gameObject.SetActive(false);
            transform.Find("UnitStar3").gameObject.SetActive(false);
        }

        // The star-coin table is stored as Base64 ciphertext and decrypted before it is parsed
        // into keyed rows.
        TextAsset csv = (TextAsset)Resources.Load("TableData/tablestarCoin");
        string decrypted = CryptoUtil.DecryptFromBase64(csv.text);
        starCoinData = CsvData.GetTable1DDataFromCsv(decrypted);

        // Looks up the tier around the stars already rewarded. A nextKey of 0 means no further
        // tier, so the coin text shows 0 and the reward is closed. Otherwise, prevKey 10 and
        // nextKey 25 give starMax 15, and the text shows the coin value stored under 25.
        var starwrap = starCoinData.GetWrapKey(GameDirector.Instance.asset.RewardedStarMax.ToString());
        if(int.Parse(starwrap["nextKey"]) == 0)
        {
            GameDirector.UpdateUIText(_TextCoin, "0");
            isEndRewardStar = true;
        }
        else
        {
            starMax = int.Parse(starwrap["nextKey"]) - int.Parse(starwrap["prevKey"]);
            GameDirector.UpdateUIText(_TextCoin, "x" + starCoinData.GetValue(starwrap["nextKey"]));            
        }

        // The reward button starts disabled; Update enables it once enough stars are banked.
        _ButtonReward.GetComponent<Button>().interactable = false;
        _ButtonReward.Find("Text").GetComponent<Text>().color = Color.grey;

        // Get starAmount
        starAmount = GameDirector.Instance.stagestage.CurrentStageModeStarAmount;
        if(starAmount == 3) targetValue = 1f;
        else if(starAmount == 2) targetValue = Star2Bound;
        else if(starAmount == 1) targetValue = Star1Bound;
    }

	/// <summary>
	/// Called from FixedUpdate, so Time.deltaTime here is the fixed step. Each call adds 0.04 to
	/// both progress values, but each slider is written only when its timer has passed 0.03 s. With
	/// a 0.02 s fixed step that is every second call, so the visible bar moves 0.08 at a time.
	/// </summary>
	void UpdateEffect()
	{
        // Will run only after earn stars calculation
        if (!StartEffect)
        {
            return;
        }

        //
        // stars
        //

		IncreaseProgress();        
		// The target is still written on the call that reaches it, because the clamp in
		// IncreaseProgress makes progress equal to targetValue rather than exceed it.
		if (!IsProgressDone && delta >= speed && progress <= targetValue)
		{
			delta = 0;
			// When cup appeared
            if(progress >= 1f && !IsProgressStopped)
			{
                IsProgressStopped = true;
				GameDirector.Instance.StartCoroutine(AsyncShowEffect());        			
			}
            // When Finish in progress
            if(progress >= targetValue)
            {
                IsProgressDone = true;
            }
            if (slider != null)
            {
                slider.value = progress;
            }
		}
		delta += Time.deltaTime;

        //
        // coins
        //

        IncreaseProgress_reward();        
		// Same gating as the star bar, but the target can change between calls, so a finished bar
		// stays finished until getCoinFromStarReward clears IsProgressDone_reward.
		if (!IsProgressDone_reward && delta_reward >= speed && progress_reward <= targetValue_reward)
		{
			delta_reward = 0;
            // When Finish in progress
            if(progress_reward >= targetValue_reward)
            {
                IsProgressDone_reward = true;
            }
            if (slider_reward != null)
            {
                slider_reward.value = progress_reward;
            }
        }
		delta_reward += Time.deltaTime;
	}

    /// <summary>
    /// Maps a score onto a 0 to 1 slider split into fixed quarters. Below the one-star bound it
    /// scales into 0 to 25, then 25 to 50 between the one- and two-star bounds, 50 to 75 between
    /// two and three, and 75 to 100 above. For example, bounds 100/200/300 and a score of 150 give
    /// 25 + 25 × 50 / 100 = 37.5, returned as 0.375.
    /// </summary>
    private float ConvertProgressToSlider(float progress)
    {
        float percent = progress;

        float maxValue = 100.0F;

        float progress3bound = 25.0F;
        float progress2bound = 50.0F;
        float progress1bound = 75.0F;

        float progressValue = 0;
       
        // Fill the slider and change image if it's 100%
        if (percent < progressStar1Bound)
        {
            progressValue = progress3bound * percent / progressStar1Bound;
        }  
        else if (percent < progressStar2Bound)
        {
            progressValue = progress3bound + (progress2bound - progress3bound) * (percent - progressStar1Bound) / (progressStar2Bound - progressStar1Bound);
        }       
        else if (percent < progressStar3Bound)
        {
            progressValue = progress2bound + (progress1bound - progress2bound) * (percent - progressStar2Bound) / (progressStar3Bound - progressStar2Bound);
        }      
        else
        {
            progressValue = progress1bound + (maxValue - progress1bound) * (percent - progressStar3Bound) / (maxValue - progressStar3Bound);
        } 

        return progressValue / maxValue;
    }

	/// <summary>
	/// Advances progress by 0.04 and, once a threshold is crossed, paints that row's stars yellow.
	/// Crossing 0.3 lights the single star of unitIndicator1, 0.7 both stars of unitIndicator2, and
	/// 1.0 all three of unitIndicator3. Returning early when starYellow is unset also skips the
	/// clamp, so progress then keeps rising past targetValue.
	/// </summary>
	void IncreaseProgress()
	{
        // Slider Animation
    	progress += progressDelta;
        
        // StarImage 
        if (starYellow == null)
        {
            return;
        }

        if(progress >= targetValue)
        {
            progress = targetValue;
        }
        
         if(progress >= Star3Bound)
        {
            Image img1 = unitIndicator3.transform.Find("ImageStar1").GetComponent<Image>();
            img1.sprite = starYellow;
            Image img2 = unitIndicator3.transform.Find("ImageStar2").GetComponent<Image>();
            img2.sprite = starYellow;
            Image img3 = unitIndicator3.transform.Find("ImageStar3").GetComponent<Image>();
            img3.sprite = starYellow;
        }
        else if (progress >= Star2Bound)
        {
            Image img1 = unitIndicator2.transform.Find("ImageStar1").GetComponent<Image>();
            img1.sprite = starYellow;
            Image img2 = unitIndicator2.transform.Find("ImageStar2").GetComponent<Image>();
            img2.sprite = starYellow;
        }
        else if (progress >= Star1Bound)
        {
            Image img1 = unitIndicator1.transform.Find("ImageStar1").GetComponent<Image>();
            img1.sprite = starYellow;
        }
    }

	void IncreaseProgress_reward()
	{
        // Slider Animation
    	progress_reward += progressDelta_reward;
        // For example, 6 remaining stars against a 15-star tier give a target of 0.4.
        targetValue_reward = (float)GameDirector.Instance.asset.RemainStar / starMax;
        
        if(progress_reward >= targetValue_reward)
        {
            progress_reward = targetValue_reward;
        }
    }
    
    private void Update()
    {
        // Escape closes only when this popup is the top dialog and nothing is loading, so it does
        // not act through another dialog or during a scene load.
        if (Input.GetKeyDown(KeyCode.Escape)
            && GameDirector.Instance.dialogs.IsTopDialog(gameObject.name) 
            && GameDirector.Instance.IsLoadingSomething() == false)
        {
            OnClickClose();
        }
            
        // Unlocks the coin button once banked stars cover the current tier; the interactable check
        // keeps this from rewriting the button every frame.
        if(isEndRewardStar == false && GameDirector.Instance.asset.RemainStar >= starMax && _ButtonReward.GetComponent<Button>().interactable == false)
        {
            _ButtonReward.GetComponent<Button>().interactable = true;
            _ButtonReward.Find("Text").GetComponent<Text>().color = Color.white;
        }
    }

    private void FixedUpdate()
    {
    	UpdateEffect();
    }

	/// <summary>
	/// Plays two bursts of the achievement prefab. The sorting layer is set on the prefab itself,
	/// so each instance draws above dialogs. Random.Range with integer arguments excludes the upper
	/// bound, so each burst spawns 2 effects. They are placed at x within ±80% of the play area's
	/// half-width and y from 0 to 80% of its half-height, with bursts spaced by a random 0 to 0.3
	/// s.
	/// </summary>
	IEnumerator AsyncShowEffect()
	{
	    if (AchivementEffectPref != null)
	    {
            for (int i = 0; i < 2; i++)
            {           
            	// For Rendering App Effect Before Dialog UI
            	AchivementEffectPref.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "OverDialogs";
				ParticleSystem[] sysList = AchivementEffectPref.GetComponentsInChildren<ParticleSystem>();
    		    foreach (ParticleSystem n in sysList)
			    {
				    n.GetComponent<Renderer>().sortingLayerName = "OverDialogs";
			    }

                int countSametime = UnityEngine.Random.Range(2,3);    
                for (int j = 0; j < countSametime; j++)
                {
                    Vector2 pos = new Vector2(
                        (UnityEngine.Random.value * 2f - 1f) * GameDirector.Instance.playgroundSetting.boundPlayArea.extents.x, 
                        UnityEngine.Random.value * GameDirector.Instance.playgroundSetting.boundPlayArea.extents.y) * 0.8f;
                    CreatePrefUntil(AchivementEffectPref, pos, 1f);
                }

                yield return new WaitForSeconds (UnityEngine.Random.value * Star1Bound);
            }
        }
     }

    //Note: Use 'StartCorutine' instead of generic method
    public void CreatePrefUntil(GameObject obj, Vector2 pos, float time)
    {
        if (obj == null)
        {
            return;
        }
        
        // auto calc time by animator attr
        if (time == 0f)
        {
            // A time of 0 asks for the Animator's playbackTime; if that is not positive, the wait
            // stays 0 and the effect is removed almost at once.
            Animator anim = obj.GetComponent<Animator>();
            if(anim != null && anim.playbackTime > 0)
            {
                time = anim.playbackTime;
            }
        }
        // Runs on this popup, so the removal coroutine stops if the popup object is destroyed or
        // deactivated first.
        StartCoroutine(RemoveGameObjectAfter(obj,pos, time));
    }

    /// <summary>
    /// Instantiates the prefab, plays its sound unless sound is off, and destroys it after time
    /// seconds, extended to the audio position when that is longer.
    /// </summary>
    private IEnumerator RemoveGameObjectAfter (GameObject obj, Vector2 pos, float time) 
    {
        GameObject effect = Instantiate(obj, pos, Quaternion.identity) as GameObject;
        AudioSource audio = effect.GetComponent<AudioSource>();
        if (audio != null && !GameDirector.Instance.asset.isSoundOff) 
        {
            audio.Play();
            if(time < audio.time)
            {
                time = audio.time;
            }
        }
        yield return new WaitForSeconds(time);
        Destroy(effect);
    }




    private void Close()
    {
        OnClickMain();
    }
 
    /// <summary>
    /// Ad callback for the next stage: ends the session as "gameover", hides this dialog and raises
    /// Closed so the owner can react.
    /// </summary>
    private void CloseAndStart()
    {
        GameDirector.Instance.stagestage.EndGame("gameover");
        GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);
        OnClosed(EventArgs.Empty);
    }

    /// <summary>
    /// Opens the roulette dialog tagged by game mode (other modes keep its defaults) with its start
    /// disabled. It stores callback to run after AutoClosed credits the coins.
    /// </summary>
    private void TryRollette(Action callback = null) {
        GameObject rouletteDlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog");
        UIGameRoulette rouletteUI = rouletteDlg.GetComponent<UIGameRoulette>();
        if(GameDirector.Instance.GameMode == "brickart")
        {
            rouletteUI.runFrom = "brickart";
            rouletteUI.rouletteKind = "brickart";
        }
        else if(GameDirector.Instance.GameMode == "challenge")
        {
            rouletteUI.runFrom = "challenge";
            rouletteUI.rouletteKind = "challenge";
        }
        
        rouletteUI.AutoClosed += OnRouletteAutoClosed;
        rouletteUI.SetRouletteStartAvailable(false);

        this.RewardCallback = callback;
    }

    private void OnRouletteAutoClosed(object sender, EventArgs e)
    {
        // The cast throws for any EventArgs that is not a RouletteEventArgs.
        Roulette.RouletteEventArgs arg = (Roulette.RouletteEventArgs)e;
        int coins = arg.coins;
        string runFrom = arg.runFrom;

        GameDirector.Instance.asset.EarnImageModeCoin(coins);

        if(RewardCallback != null)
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
        GoNext();

        // Disabled after GoNext has already moved the stage index, so no further tap can advance
        // it again while the ad shows.
        BtnRetry.interactable = false;
        BtnNext.interactable = false;
        BtnClose.interactable = false;
    }

    private void GoNext()
    {
        GameDirector.Instance.stagestage.CurrentStageModeStageIndex++;
        // StartStage is stored as the new index + 1; for example, moving from index 4 to 5 stores
        // 6.
        GameDirector.Instance.asset.StartStage = GameDirector.Instance.stagestage.CurrentStageModeStageIndex + 1;
        
        AdsPosition position = AdsPosition.INTERSTITIAL_DIALOG_RESULT_STAGE;
        string adsAppId = "stage_result";
        AdsManager.Instance.ShowInterstitial(position, adsAppId, CloseAndStart);
    }

    private void retryGame()
    {
        BtnRetry.interactable = false;
        BtnNext.interactable = false;
        BtnClose.interactable = false;

        // Modes other than brickart and challenge use the classic pause slot with an empty id.
        AdsPosition position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC;
        string adsAppId = string.Empty;

        if(GameDirector.Instance.GameMode == "brickart")
        {
            position = AdsPosition.INTERSTITIAL_DIALOG_RESULT_BRICKART;
            adsAppId = "brickart_result";
        }            
        else if(GameDirector.Instance.GameMode == "challenge")
        {
            position = AdsPosition.INTERSTITIAL_DIALOG_RESULT_CHALLENGE;
            adsAppId = "challenge_result";
        }
        
        AdsManager.Instance.ShowInterstitial(position, adsAppId, CloseAndStart);
    }

    public void OnClickRetry()
    {
        GameDirector.Instance.PlaySoundButtonClick();

        // With no hearts left, the retry waits for the heart shop, whose BuyHeart event runs
        // retryGame.
        if (RaldaNo.Customize.Heart.HeartLive.GetInstance().GetRemain() < 1)
        {
            GameObject dialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupHeartbox");
            UIPopupHeartbox stunControl = dialog.GetComponent<UIPopupHeartbox>();
            stunControl.BuyHeart += OnBuyHeart;

            return;
        }

        retryGame();
    }

    private void OnBuyHeart(object sender, EventArgs e)
    {
        retryGame();        
    }

    //
    // delegate EventHandler
    //
    public event EventHandler Closed;
    public virtual void OnClosed(EventArgs e)
    {
        // Copying the delegate first means an unsubscribe between the null check and the call
        // cannot leave it null.
        EventHandler handler = Closed;
        if (handler != null)
        {
            handler(this, e);
        }
    }

     /// <summary>
     /// Claims the current tier. starMaxTemp is the next tier key (10 rewarded + 15 needed = 25),
     /// and the coin count stored there is exchanged for starMax stars. A missing or unparsable row
     /// logs a warning and stops, as does a count below 1 or a refused exchange. After a success
     /// the button is disabled again and the next tier is loaded.
     /// </summary>
     private void getCoinFromStarReward()
    {
        int starMaxTemp = GameDirector.Instance.asset.RewardedStarMax + starMax;
        try
        {
            starCoin = int.Parse(starCoinData.GetValue(starMaxTemp.ToString()));
            if(starCoin < 1)
            {
                return;
            }
        }
        catch(Exception)
        {
            Debug.LogWarningFormat("Fail to parse csv coindata in:{0}", starMaxTemp);
            return;
        }

        bool success = GameDirector.Instance.asset.ExchangeStageStarToCoin(starCoin, starMax, "star_reward");
        if (!success) return; 
        
        _ButtonReward.GetComponent<Button>().interactable = false;
        _ButtonReward.Find("Text").GetComponent<Text>().color = Color.grey;

        // Restarts the coin slider and loads the next tier now that RewardedStarMax has moved.
        // When there is no next tier, the coin reward is ended for this popup.
        IsProgressDone_reward = false;
        var starwrap = starCoinData.GetWrapKey(GameDirector.Instance.asset.RewardedStarMax.ToString());
        if(int.Parse(starwrap["nextKey"]) == 0)
        {
            GameDirector.UpdateUIText(_TextCoin, "0");
            isEndRewardStar = true;
        }
        else
        {
            starMax = int.Parse(starwrap["nextKey"]) - int.Parse(starwrap["prevKey"]);
            GameDirector.UpdateUIText(_TextCoin, "x" + starCoinData.GetValue(starwrap["nextKey"]));       
        }
    }

    public void OnClickGetCoin()
    {
        getCoinFromStarReward();
		// Started on GameDirector, with the effect appearing after 0.3 s.
		GameDirector.Instance.StartCoroutine(ShowRewardEffect(starCoin));
    }


    private ISessionScore score;
    private Action RewardCallback;
    private bool IsGetReward = false;
    public GameObject RewardEffectPref;

    public void OnClickMain()
    {
        // Ends the session as "gameover" before the ad and passes ExitGame as the ad callback,
        // which loads the main scene.
        GameDirector.Instance.stagestage.EndGame("gameover");

        BtnRetry.interactable = false;
        BtnNext.interactable = false;
        BtnClose.interactable = false;   

        AdsPosition position = AdsPosition.INTERSTITIAL_DIALOG_RESULT_STAGE;
        string adsAppId = "stage_result";
        AdsManager.Instance.ShowInterstitial(position, adsAppId, ExitGame);

    }

    private void ExitGame()
    {
        GameDirector.Instance.LoadScene("main");
    }


    /// <summary>
    /// Waits 0.3 s, then spawns the reward effect at (0, 0.3, 0) with the coin count formatted with
    /// group separators (1200 becomes "1,200" in an English culture). It removes the effect after 3
    /// s plus the audio position when sound plays.
    /// </summary>
    private IEnumerator ShowRewardEffect (int coinRewarded)
    {
        yield return new WaitForSeconds (0.3f);
        if(RewardEffectPref != null)
        {
            GameObject RewardEffectInitiated = Instantiate(RewardEffectPref, new Vector3(0, 0.3f, 0), Quaternion.identity) as GameObject;
            RewardEffectInitiated.transform.Find("Canvas").Find("Text").GetComponent<UnityEngine.UI.Text>().text = coinRewarded.ToString("n0");

            AudioSource audio = RewardEffectInitiated.GetComponent<AudioSource>();
            float time = 3f;
            if (audio != null && !GameDirector.Instance.asset.isSoundOff) 
            {
                audio.Play();
                time = time + audio.time;
            }

            yield return new WaitForSeconds(time);
            Destroy(RewardEffectInitiated);
        }
    }
}

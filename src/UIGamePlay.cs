/*
 * Runs the in-game HUD for a ball-shooting stage screen. It subscribes to GameDirector and stage
 * events to refresh the coin, stage, best-stage and ball-count texts, enables or disables the
 * buttons from stage state and dialog visibility, and dispatches UI clicks by a string message. A
 * one-second tick in Update spends remaining speed-up seconds and drops ball velocity back to the
 * minimum when none are left. UpdateSettings places the playground sprites, texts and buttons
 * inside the bounds from playgroundSetting and rescales them for the screen aspect ratio,
 * remembering the scale already applied. Handlers are attached in Awake and Start and detached in
 * OnDestroy, which also hides the banner that Start shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamePlay : MonoBehaviour {
	/// <summary>
	/// The stage, best-stage and ball texts are found in Awake, the same method that subscribes the
	/// StageChanged and BallCountChanged handlers that write to them; the coin and NEW texts are
	/// found in Start.
	/// </summary>
	private Transform _TextMaxNew, _TextMaxStage, _TextStage, _TextCoin, _TextBalls;
    /// <summary>
    /// Found in Start. checkButtonAvailable and UpdateSpeedUpButton use these without null checks.
    /// </summary>
    private Transform _ButtonBag, _ButtonSpeed, _ButtonSkipNext, _ButtonUndo, _ButtonPause;
    
    /// <summary>
    /// Starts above the 1-second threshold, so the first Update call already runs CheckSpeedUp.
    /// </summary>
    private float accumulativeTime = 2.0f;
    /// <summary>
    /// Brown ball-count color. Channels are divided by 256, so 102 gives about 0.398.
    /// </summary>
    private Color _normalColor = new Color(102.0f / 256.0f, 65.0f / 256.0f, 39.0f / 256.0f);
    /// <summary>
    /// Halfway between red and yellow, i.e. orange (1, 0.5, 0). Used for the ball count while the
    /// stage's isBallDouble flag is set.
    /// </summary>
    private Color _doubleColor = Color.Lerp(Color.red, Color.yellow, 0.5f);
    /// <summary>
    /// Product of every deviceScale applied so far. UpdateSettings divides the target scale by
    /// this, so each call multiplies element scales only by the change still needed.
    /// </summary>
    private float _appliedDeviceScale = 1.0f;

    /// <summary>
    /// offsetTop0..9 are fractions of the top area's width, measured from its left edge, giving x
    /// positions: 0 best-score panel, 1 best title, 2 NEW label, 3 best value, 4 score panel, 5
    /// stage title, 6 stage value, 7 gold panel, 8 coin text, 9 pause button.
    /// </summary>
    public float offsetTop0 = 0.125f;
    public float offsetTop1 = 0.08f;
    public float offsetTop2 = 0.18f;
    public float offsetTop3 = 0.125f;
    public float offsetTop4 = 0.4f;
    public float offsetTop5 = 0.4f;
    public float offsetTop6 = 0.4f;
    public float offsetTop7 = 0.72f;
    public float offsetTop8 = 0.723f;
    public float offsetTop9 = 0.94f;

    /// <summary>
    /// Vertical offsets from the top area's center, numbered to match offsetTop. They are
    /// multiplied by the top area's full width, not its height.
    /// </summary>
    public float offsetTopY1 = 0.04f;
    public float offsetTopY2 = 0.037f;
    public float offsetTopY3 = -0.02f;
    public float offsetTopY5 = 0.04f;
    public float offsetTopY6 = -0.015f;

    /// <summary>
    /// offsetBottom0, 1, 2 and 4 are fractions of the bottom area's width for the bag, speed,
    /// skip-next and undo buttons. offsetBottom3 is a raw world-unit x shift for the ball-count
    /// text.
    /// </summary>
    public float offsetBottom0 = 0.11f;
    public float offsetBottom1 = 0.75f;
    public float offsetBottom2 = 0.9f;
    public float offsetBottom3 = -0.01f;

    /// <summary>
    /// Raw world-unit y shift for the ball-count text, added to the bottom area's center.
    /// </summary>
    public float offsetBottomY0 = 0.01f;
    public float offsetBottom4 = 0.26f;

    void Awake()
	{
		// OFF Level Maker Setting Canvas
		var sCanvas = GameObject.Find("CanvasSettingChange");
		if (sCanvas != null) sCanvas.SetActive(false);

		// These two subscriptions happen in Awake, earlier than the ones in Start. OnDestroy
		// removes them together with the others.
		GameDirector.Instance.stage.StageChanged += OnStageChanged;
		GameDirector.Instance.stage.BallCountChanged += OnBallCountChanged;

		_TextMaxStage = transform.Find("TextMaxStage");
		_TextStage = transform.Find("TextStage");
		_TextBalls = transform.Find("TextBalls");
	}

    // Use this for initialization
    void Start () {
        // Localizes the two title texts. Any exception, for example a missing "TextMaxTitle"
        // child, is swallowed, so the titles stay unchanged and the rest of Start still runs.
        try
        {
            Text TitleBestText = transform.Find("TextMaxTitle").GetComponent<Text>();
            Text TitleStageText = transform.Find("TextStageTitle").GetComponent<Text>();

            TitleBestText.text = RaldaNo.Lang.MText.GetStr("mode_classic_end_best");
            TitleStageText.text = RaldaNo.Lang.MText.GetStr("mode_common_stage");

            // Korean and Japanese strings get smaller titles: the best title is scaled by 0.6 or
            // 0.8 and the stage title by 0.8. This multiplies the current scale once, before
            // UpdateSettings applies deviceScale on top.
            if (RaldaNo.Lang.MText.GetLangCode() == "kr")
            {
                TitleBestText.transform.localScale = 0.6f * TitleBestText.transform.localScale;
                TitleStageText.transform.localScale = 0.8f * TitleStageText.transform.localScale;
            }
            else if (RaldaNo.Lang.MText.GetLangCode() == "jp")
            {
                TitleBestText.transform.localScale = 0.8f * TitleBestText.transform.localScale;
                TitleStageText.transform.localScale = 0.8f * TitleStageText.transform.localScale;
            }
        }
        catch (System.Exception)
        {
        }

        // Each subscription here has a matching removal in OnDestroy.
        GameDirector.Instance.SettingChanged += OnPlayGroundChanged;
        GameDirector.Instance.stage.StateChanged += OnStateChanged;
		GameDirector.Instance.asset.AssetChanged += OnAssetChanged;

        GameDirector.Instance.dialogs.DlgStateChanged += OnDlgStateChanged;
        GameDirector.Instance.PauseChanged += OnPauseChanged;

        _TextMaxNew = transform.Find("TextMaxNew");
        _TextCoin = transform.Find("TextCoin");

        _ButtonBag = transform.Find("ButtonBag");
        _ButtonSpeed = transform.Find("ButtonSpeed");
        _ButtonSkipNext = transform.Find("ButtonSkipNext");
        _ButtonUndo = transform.Find("ButtonUndo");
        _ButtonPause = transform.Find("ButtonPause");

        // Lays out the HUD. UpdateSettings finds its own children by name and does not use the
        // fields cached above.
        UpdateSettings();

		// Fills the coin and ball texts directly, so they show values before any change event
		// arrives.
		AssetUpdated();
		GameDirector.UpdateUIText(_TextBalls, GameDirector.Instance.stage.countOfBalls.ToString());
        GameDirector.Instance.stage.UIBallDurationTextSizeAdjust();
        // This banner is hidden again in OnDestroy, and OnDlgStateChanged toggles it while dialogs
        // open and close.
        AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_CLASSIC);
    }

    void Update ()
    {
        // The timer resets to 0 rather than subtracting 1, so the overshoot is dropped. A tick at
        // 1.02 s starts the next second from 0, making ticks slightly longer than one second.
        accumulativeTime += Time.deltaTime;

        if (accumulativeTime > 1.0f)
        {
            accumulativeTime = 0.0f;

            // 속도 시간제라면..
            CheckSpeedUp();
        }
    }

    /// <summary>
    /// Unity calls this in the editor when inspector values change, so offset edits re-run the
    /// layout. UpdateSettings returns early when there is no GameDirector.
    /// </summary>
    void OnValidate()
    {
        UpdateSettings();
    }

    void OnDestroy()
    {
		// Handlers are removed only while the director still exists. The banner is hidden in
		// either case.
		if (GameDirector.Instance != null)
        {
			GameDirector.Instance.SettingChanged -= OnPlayGroundChanged;
			GameDirector.Instance.stage.StateChanged -= OnStateChanged;
			GameDirector.Instance.stage.StageChanged -= OnStageChanged;
			GameDirector.Instance.stage.BallCountChanged -= OnBallCountChanged;
			GameDirector.Instance.asset.AssetChanged -= OnAssetChanged;
            GameDirector.Instance.dialogs.DlgStateChanged -= OnDlgStateChanged;
            GameDirector.Instance.PauseChanged -= OnPauseChanged;
        }

        AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_CLASSIC);
    }

	void OnAssetChanged(object sender, System.EventArgs e)
	{
		AssetUpdated();
	}

	void AssetUpdated()
	{
        // "n0" prints an integer with group separators and no decimals, for example 12345 becomes
        // "12,345" under an English culture. The separator depends on the current culture.
        GameDirector.UpdateUIText(_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));
	}

	void OnStageChanged(object sender, System.EventArgs e)
	{
		// The cast requires e to be an EventStageChanged; any other type throws
		// InvalidCastException.
		GameStage.EventStageChanged evt = (GameStage.EventStageChanged)e;
		GameDirector.UpdateUIText(_TextStage, evt.currentStage.ToString("n0"));
		GameDirector.UpdateUIText(_TextMaxStage, GameDirector.Instance.asset.MaxStage.ToString("n0"));

		// The label reads "NEW!!" only when IsNewRecord accepts the current stage. Otherwise the
		// empty string clears any earlier label.
		string newText = string.Empty;
		if (GameDirector.Instance.asset.IsNewRecord(evt.currentStage))
		{
			newText = "NEW!!";
		}
		GameDirector.UpdateUIText(_TextMaxNew, newText);
	}

    /// <summary>
    /// Refreshes button states, then keeps the banner hidden for as long as any dialog is showing.
    /// </summary>
    void OnDlgStateChanged(object sender, System.EventArgs e)
    {
        checkButtonAvailable();

        if (GameDirector.Instance.dialogs.IsDlgShowing())
        {
            AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_CLASSIC);
        }
        else
        {
            AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_CLASSIC);
        }
    }

    void OnBallCountChanged(object sender, System.EventArgs e)
	{
		// The cast requires an EventBallCountChanged. The text shows remainedCounts when the
		// event's IsReadyToShoot is false and ownedCounts when it is true.
		GameStage.EventBallCountChanged evt = (GameStage.EventBallCountChanged)e;

        // The color comes from the stage's current isBallDouble flag, not from the event.
        bool isDBall = GameDirector.Instance.stage.isBallDouble;

        if (evt.IsReadyToShoot == false)
        {
            _TextBalls.GetComponent<Text>().text = evt.remainedCounts.ToString();
        }            
        else
        {
            _TextBalls.GetComponent<Text>().text = evt.ownedCounts.ToString();
        }
        
        if (isDBall == true)
        {
            _TextBalls.GetComponent<Text>().color = _doubleColor;
        }            
        else
        {
            _TextBalls.GetComponent<Text>().color = _normalColor;
        }            
    }

	void OnStateChanged(object sender, System.EventArgs e)
	{
        checkButtonAvailable();
	}

    /// <summary>
    /// Recomputes which buttons can be pressed. The bag button needs the stage ready to shoot, not
    /// advancing and with no item in use; the pause button needs no dialog showing.
    /// </summary>
    void checkButtonAvailable()
    {
        // 발사 대기 상황에서만 BAG가 켜질 수 있다..
        _ButtonBag.GetComponent<Button>().interactable = (GameDirector.Instance.stage.IsReadyToShoot()
                                                       && !GameDirector.Instance.stage.isGoingNext && !GameDirector.Instance.stage.bItemUsing);

        // CheckSpeedUp also spends one speed-up second when speed is up, so every call here
        // (clicks, state, pause and dialog changes) uses time as well as the Update tick.
        CheckSpeedUp();

        _ButtonSkipNext.GetComponent<Button>().interactable = GameDirector.Instance.stage.IsReadyToSkipNext();

        // 되돌리기 버튼..
        _ButtonUndo.GetComponent<Button>().interactable = (GameDirector.Instance.stage.IsReadyToUndo());
        // A disabled undo button is tinted dark grey (50/256, about 0.195 per channel), an enabled
        // one white.
        if (_ButtonUndo.GetComponent<Button>().interactable == false)
        {
            _ButtonUndo.GetComponent<Image>().color = new Color(50.0f / 256.0f, 50.0f / 256.0f, 50.0f / 256.0f);
        }            
        else
        {
            _ButtonUndo.GetComponent<Image>().color = Color.white;
        }

        _ButtonPause.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
    }

	void OnPlayGroundChanged(object sender, System.EventArgs e)
	{
        UpdateSettings();
	}

    /// <summary>
    /// Called by UI buttons with a message string. A null or unknown message skips the switch, but
    /// the buttons are still refreshed and the click sound still plays.
    /// </summary>
    public void OnClickButton(string msg)
    {
        if (msg != null)
        {
            switch (msg)
            {
                case "pause":
                    GameDirector.Instance.Pause(true);
                    break;

                case "speed":
                    gameSpeedToggle();
                    break;

                case "undo":
                    gameUndo();
                    break;

                case "removeballs":
                    gameRemoveBalls();
                    break;

                case "musicONOFF":
                    GameDirector.Instance.gameMusicONOFF();
                    break;

                case "soundONOFF":
                    GameDirector.Instance.gameSoundONOFF();
                    break;

                // Opens the bag dialog, then logs a click with the stage number and the button
                // name "skill".
                case "bagDialog":
                    // 하단 버튼은 숨긴 상태로 선보이니 Dlg 눈감고 아웅~
                    GameDirector.Instance.dialogs.ShowGameDialog("CanvasBagDialog", true);

                    var logParam = EventLog.GetDefaultParam();
                    logParam.Add("id", GameDirector.Instance.stage.stage.ToString());
                    logParam.Add("button_name", "skill");
                    Sway.trackEvent("button_click", logParam);
                    break;
            }
        }
        
        checkButtonAvailable();

        GameDirector.Instance.PlaySoundButtonClick();
    }

    void gameStart()
    {
        // 시작~
        GameDirector.Instance.stage.InitGame();
        GameDirector.Instance.stage.GoNextStage();
    }

    /// <summary>
    /// While no dialog is showing and speed is up (bVelocityMin false), each call spends one
    /// speed-up second if any remain. Once they run out, speed falls back to the minimum. Time does
    /// not count while a dialog is showing.
    /// </summary>
    void CheckSpeedUp()
    {
        if (GameDirector.Instance.dialogs.IsDlgShowing() == false &&
                GameDirector.Instance.stage.bVelocityMin == false)
        {
            // 다른 다이얼로그 창이 뜨지 않고,
            // velocity가 최소값이 아니라면 (이미 속도업 실행중 이 아니라면)
            if (GameDirector.Instance.asset.IsExistSpeedUpSeconds())
            {
                // 감소값이 존재한다면..유료든 무료든 속도 감소
                GameDirector.Instance.asset.MinusSpeedUpSeconds();
            }
            else
            {
                // 유료 사용 여부 상관없이 시간이 0이므로 속도 감소
                TurnGameSpeedDown();
            }                
        }

        // Runs on every call, whether or not speed changed, so the timer text stays current.
        UpdateSpeedUpButton();
    }

    /// <summary>
    /// Button tint: grey when not interactable, white at minimum velocity, yellow while sped up.
    /// The time label replaces the coin label while speed-up seconds remain.
    /// </summary>
    void UpdateSpeedUpButton()
    {
        Button bSpeed = _ButtonSpeed.GetComponent<Button>();
        Image imgSpeed = _ButtonSpeed.GetComponent<Image>();

        if (bSpeed.interactable == false)
        {
            imgSpeed.color = Color.grey;
        }
        else if (GameDirector.Instance.stage.bVelocityMin)
        {
            imgSpeed.color = Color.white;
        }
        else
        {
            imgSpeed.color = Color.yellow;
        }

        Transform ttime = _ButtonSpeed.Find("TextTime");
        Transform tcoin = _ButtonSpeed.Find("TextCoin");

        if (GameDirector.Instance.asset.IsExistSpeedUpSeconds())
        {
            ttime.gameObject.SetActive(true);

            int seconds = GameDirector.Instance.asset.SpeedUpRemainedSeconds;

            // TimeSpan normalizes the seconds: 125 gives Minutes 2 and Seconds 5, shown as
            // "02:05". Only minutes and seconds are printed, so 3725 also shows "02:05".
            System.TimeSpan t = new System.TimeSpan(0, 0, seconds);
            GameDirector.UpdateUIText(ttime, string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds));
            tcoin.gameObject.SetActive(false);
        }
        else
        {
            ttime.gameObject.SetActive(false);
            tcoin.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing unless velocity is at the minimum. Remaining seconds restart the speed-up
    /// without spending anything. Otherwise ConsumeCoin must succeed to start a new timed period;
    /// if it fails, Pause(false) is called and the shop dialog opens.
    /// </summary>
    void TurnGameSpeedUp()
    {
        // 다시 빠르게 하는것은 기회가 무한..
        if (GameDirector.Instance.stage.bVelocityMin == false)
        {
            return;
        }

        // 무료 사용이 가능한가
        var logParam = EventLog.GetDefaultParam();
        logParam.Add("id", GameDirector.Instance.stage.stage.ToString());
        logParam.Add("button_name", "speedup");
        Sway.trackEvent("button_click", logParam);
        if (GameDirector.Instance.asset.IsExistSpeedUpSeconds())
        {
            _TurnGameSpeedUp();
        }
        else if (GameDirector.Instance.asset.ConsumeCoin("speedup", 0))
        {
            _TurnGameSpeedUpFirst();
        }
        else
        {
            GameDirector.Instance.Pause(false);
            GameObject newDialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
        }
    }

    /// <summary>
    /// Sets the speed-up seconds before speeding up, so the UpdateSpeedUpButton call inside
    /// _TurnGameSpeedUp already shows the timer. It then logs a reward_ad event.
    /// </summary>
    void _TurnGameSpeedUpFirst()
    {
        GameDirector.Instance.asset.SetSpeedUpSeconds();

        _TurnGameSpeedUp();

        var logParam = EventLog.GetDefaultParam();
        logParam.Add("ad_info", "gamespeedup");
        Sway.trackEvent("reward_ad", logParam);
    }

    /// <summary>
    /// The flag is cleared before InstallBallSkillSpeed runs, so that call sees the new mode. Balls
    /// with skillId 1 go through that call; all others get MaxVelocityOfBalls directly.
    /// </summary>
    void _TurnGameSpeedUp()
    {
        GameDirector.Instance.stage.bVelocityMin = false;

        BallsManager.BallInfo currentBallInfo = BallsManager.Instance.GetSelectedBallInfo();

        if (currentBallInfo.skillId == 1)
        {
            GameDirector.Instance.stage.InstallBallSkillSpeed();
        }
        else
        {
            GameDirector.Instance.stage.velocityOfBalls = GameDirector.Instance.stage.MaxVelocityOfBalls;
        }

        UpdateSpeedUpButton();
    }

    /// <summary>
    /// Mirrors _TurnGameSpeedUp and does nothing if already at minimum. It does not refresh the
    /// button itself; CheckSpeedUp and OnClickButton's checkButtonAvailable do that afterwards.
    /// </summary>
    void TurnGameSpeedDown()
    {        
        if (GameDirector.Instance.stage.bVelocityMin)
        {
            return;
        }
        
        GameDirector.Instance.stage.bVelocityMin = true;
            
        BallsManager.BallInfo currentBallInfo = BallsManager.Instance.GetSelectedBallInfo();

        if (currentBallInfo.skillId == 1)
        {
            GameDirector.Instance.stage.InstallBallSkillSpeed();
        }
        else
        {
            GameDirector.Instance.stage.velocityOfBalls = GameDirector.Instance.stage.MinVelocityOfBalls;
        }            
    }

    void OnPauseChanged(object sender, System.EventArgs e)
    {
        checkButtonAvailable();
    }

    /// <summary>
    /// Logs with asset.CurrentStage, while the other click logs use stage.stage. The undo runs only
    /// if ConsumeCoin succeeds; otherwise the game is unpaused and the shop dialog opens.
    /// </summary>
    void gameUndo()
    {
        var logParam = EventLog.GetDefaultParam();
        logParam.Add("id", GameDirector.Instance.asset.CurrentStage.ToString());
        logParam.Add("button_name", "undo");
        Sway.trackEvent("button_click", logParam);

        if (GameDirector.Instance.asset.ConsumeCoin("undo", 0))
        {
            _gameUndoAction();
        }
        else
        {
            GameDirector.Instance.Pause(false);
            GameObject newDialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
        }            
    }

    void _gameUndoAction()
    {

        GameDirector.Instance.stage.UndoGame();
    }

    /// <summary>
    /// A single speed button switches between the two velocity modes based on bVelocityMin.
    /// </summary>
    void gameSpeedToggle()
    {
        if (GameDirector.Instance.stage.bVelocityMin)
        {
            TurnGameSpeedUp();
        }
        else
        {
            TurnGameSpeedDown();
        }            
    }

    void gameRemoveBalls()
    {
        GameDirector.Instance.stage.GatherBallsAndGoNext();
    }

	void CheckBtnSpeedUp()
	{
		if (GameDirector.Instance.stage.stage >= 30)
		{
			_ButtonSpeed.gameObject.SetActive(true);
		}
		else
		{
			_ButtonSpeed.gameObject.SetActive(false);
		}

        _ButtonSpeed.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();

        if (_ButtonSpeed.GetComponent<Button>().interactable == false)
        {
            _ButtonSpeed.GetComponent<Image>().color = Color.gray;
        }
        else if (GameDirector.Instance.stage.bVelocityMin)
        {
            _ButtonSpeed.GetComponent<Image>().color = Color.white;
        }
        else
        {
            _ButtonSpeed.GetComponent<Image>().color = Color.yellow;
        }            
    }

    /// <summary>
    /// Positions and scales the HUD inside the playground bounds. It runs from Start, OnValidate
    /// and every SettingChanged event, so every scale change goes through deviceScale to avoid
    /// compounding.
    /// </summary>
    void UpdateSettings()
    {
        // Returns early, for example when OnValidate runs without a GameDirector or before the
        // playground bounds are set.
        if (GameDirector.Instance == null || GameDirector.Instance.playgroundSetting == null)
        {
            return;
        }
        
        // Each child is looked up by name on every call. A missing child is skipped by its null
        // check below.
        Transform playground = transform.Find("PlayGround");
        Transform playground_over = transform.Find("PlayGround_over");
        Transform playground_bottom = transform.Find("PlayGround_bottom");
        Transform playground_bottomball = transform.Find("PlayGround_bottomball");
        Transform tBalls = transform.Find("TextBalls");

        Transform bagButton = transform.Find("ButtonBag");
        Transform buySpeedButton = transform.Find("ButtonSpeed");
        Transform nextButton = transform.Find("ButtonSkipNext");
        Transform undoButton = transform.Find("ButtonUndo");

        Transform playgroundTop = transform.Find("PlayGround_top");
        Transform topGold = transform.Find("PlayGround_gold");
        Transform topScore = transform.Find("PlayGround_score");
        Transform topBestScore = transform.Find("PlayGround_score_best");
        Transform tBestTitle = transform.Find("TextMaxTitle");
        Transform tNEW = transform.Find("TextMaxNew");
        Transform tBest = transform.Find("TextMaxStage");
        Transform tStageTitle = transform.Find("TextStageTitle");
        Transform tStage = transform.Find("TextStage");
        Transform tCoin = transform.Find("TextCoin");
        Transform pauseButton = transform.Find("ButtonPause");

        // After the swap the ratio is always short side over long side, so 1080x1920 and 1920x1080
        // both give 0.5625. A square screen counts as landscape and gives 1.
        float deviceAspectRatio = (float)Screen.width / (float)Screen.height;

        if (Screen.width == System.Math.Max(Screen.width, Screen.height))
        {
            // landscape
            deviceAspectRatio = 1.0f / deviceAspectRatio;
        }

        // 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
        float deviceScale = deviceAspectRatio * (16.0f / 9.0f) / _appliedDeviceScale;
        // deviceScale above is the target (ratio x 16/9) divided by what was already applied. For
        // 1536x2048: 0.75 x 1.778 = 1.333 the first time, then 1.333 / 1.333 = 1 on a repeat call.
        _appliedDeviceScale *= deviceScale;

        // Stretched per axis to fill boundFullArea exactly. Scale is area size over sprite size,
        // so an area 10 wide and a sprite 5 wide give an x scale of 2.
        if (playground != null)
        {
            SpriteRenderer sprite = playground.gameObject.GetComponent<SpriteRenderer>();

            Bounds boundFullArea = GameDirector.Instance.playgroundSetting.boundFullArea;

            Vector2 worldFullSize = new Vector2(2.0f * boundFullArea.extents.x, 2.0f * boundFullArea.extents.y);
            Vector2 sizeFullScaleRatio = new Vector2(worldFullSize.x / (2.0f * sprite.sprite.bounds.extents.x), worldFullSize.y / (2.0f * sprite.sprite.bounds.extents.y));

            playground.localScale = sizeFullScaleRatio;
            playground.position = boundFullArea.center;
        }

        // Scaled uniformly from the width ratio to keep its aspect. Its center sits above the
        // area's bottom edge by half of its scaled half-height, i.e. a quarter of its scaled
        // height.
        if (playground_over != null)
        {
            SpriteRenderer sprite = playground_over.gameObject.GetComponent<SpriteRenderer>();

            Bounds boundFullArea = GameDirector.Instance.playgroundSetting.boundFullArea;

            Vector2 worldFullSize = new Vector2(2.0f * boundFullArea.extents.x, 2.0f * boundFullArea.extents.y);
            Vector2 sizeFullScaleRatio = new Vector2(worldFullSize.x / (2.0f * sprite.sprite.bounds.extents.x), worldFullSize.x / (2.0f * sprite.sprite.bounds.extents.x));

            playground_over.localScale = sizeFullScaleRatio;
            playground_over.position = new Vector2(boundFullArea.center.x, boundFullArea.min.y + (sprite.sprite.bounds.extents.y * sizeFullScaleRatio.y) / 2.0f);
        }

        // Stretched per axis to fill the bottom area, like the full playground.
        if (playground_bottom != null)
        {
            SpriteRenderer sprite = playground_bottom.gameObject.GetComponent<SpriteRenderer>();

            Bounds boundBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;

            Vector2 worldBottomSize = new Vector2(2.0f * boundBottomArea.extents.x, 2.0f * boundBottomArea.extents.y);
            Vector2 sizeBottomScaleRatio = new Vector2(worldBottomSize.x / (2.0f * sprite.sprite.bounds.extents.x), worldBottomSize.y / (2.0f * sprite.sprite.bounds.extents.y));

            playground_bottom.localScale = sizeBottomScaleRatio;
            playground_bottom.position = boundBottomArea.center;
        }

        // Scaled uniformly from the height ratio, so it fits the bottom area's height and keeps
        // its aspect.
        if (playground_bottomball != null)
        {
            SpriteRenderer sprite = playground_bottomball.gameObject.GetComponent<SpriteRenderer>();

            Bounds boundBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;

            Vector2 worldBottomSize = new Vector2(2.0f * boundBottomArea.extents.x, 2.0f * boundBottomArea.extents.y);
            Vector2 sizeBottomScaleRatio = new Vector2(worldBottomSize.y / (2.0f * sprite.sprite.bounds.extents.y), worldBottomSize.y / (2.0f * sprite.sprite.bounds.extents.y));

            playground_bottomball.localScale = sizeBottomScaleRatio;
            playground_bottomball.position = boundBottomArea.center;
        }

        if (tBalls != null)
        {
            Bounds boundBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
            // These offsets are world units, unlike the button offsets, which are fractions of the
            // width.
            tBalls.position = new Vector2(boundBottomArea.center.x + offsetBottom3, boundBottomArea.center.y + offsetBottomY0);
            // Multiplies the current scale by the change since the last applied scale, so repeated
            // calls to UpdateSettings do not compound.
            // UpdateSettings runs from Start, OnValidate and every SettingChanged event.
            tBalls.localScale = tBalls.localScale * deviceScale;
        }

        {
            // 하단 버튼
            if (bagButton != null)
            {
                // x = left edge + width x fraction. With min.x -5 and width 10, 0.11 gives -3.9.
                // The button is vertically centered in the bottom area.
                Bounds boundBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
                Vector2 off = new Vector2(boundBottomArea.min.x + 2.0f * boundBottomArea.extents.x * offsetBottom0, boundBottomArea.center.y);
                bagButton.position = off;

                // 동적으로 배치할때 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
                bagButton.localScale = bagButton.localScale * deviceScale;
            }

            // With the same example, 0.75 puts the speed button at 2.5.
            if (buySpeedButton != null)
            {
                Bounds boundBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
                Vector2 off = new Vector2(boundBottomArea.min.x + 2.0f * boundBottomArea.extents.x * offsetBottom1, boundBottomArea.center.y);
                buySpeedButton.position = off;

                buySpeedButton.localScale = buySpeedButton.localScale * deviceScale;
            }

            if (nextButton != null)
            {
                Bounds boundBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
                Vector2 off = new Vector2(boundBottomArea.min.x + 2.0f * boundBottomArea.extents.x * offsetBottom2, boundBottomArea.center.y);
                nextButton.position = off;

                nextButton.localScale = nextButton.localScale * deviceScale;
            }

            if (undoButton != null)
            {
                Bounds boundBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
                Vector2 off = new Vector2(boundBottomArea.min.x + 2.0f * boundBottomArea.extents.x * offsetBottom4, boundBottomArea.center.y);
                undoButton.position = off;

                undoButton.localScale = undoButton.localScale * deviceScale;
            }
        }

        // Stretched per axis to fill the top area.
        if (playgroundTop != null)
        {
            SpriteRenderer sprite = playgroundTop.gameObject.GetComponent<SpriteRenderer>();

            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;

            Vector2 worldBottomSize = new Vector2(2.0f * boundTopArea.extents.x, 2.0f * boundTopArea.extents.y);
            Vector2 sizeBottomScaleRatio = new Vector2(worldBottomSize.x / (2.0f * sprite.sprite.bounds.extents.x), worldBottomSize.y / (2.0f * sprite.sprite.bounds.extents.y));

            playgroundTop.localScale = sizeBottomScaleRatio;
            playgroundTop.position = boundTopArea.center;
        }

        // Panels scale only along x with deviceScale and keep their height. The texts below scale
        // on both axes.
        if (topBestScore != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop0, boundTopArea.center.y);
            topBestScore.position = off;

            // 동적으로 배치할때 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
            topBestScore.localScale = new Vector2(topBestScore.localScale.x * deviceScale, topBestScore.localScale.y);
        }

        if (tBestTitle != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            // The y shift is width-based: a top area 10 wide with offsetTopY1 0.04 raises the
            // title 0.4 above the center.
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop1, boundTopArea.center.y + 2.0f * boundTopArea.extents.x * offsetTopY1);
            tBestTitle.position = off;

            // 동적으로 배치할때 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
            tBestTitle.localScale = tBestTitle.localScale * deviceScale;
        }

        if (tNEW != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop2, boundTopArea.center.y + 2.0f * boundTopArea.extents.x * offsetTopY2);
            tNEW.position = off;

            // 동적으로 배치할때 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
            tNEW.localScale = tNEW.localScale * deviceScale;
        }

        // A negative offsetTopY3 puts the best value below center, under its title.
        if (tBest != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop3, boundTopArea.center.y + 2.0f * boundTopArea.extents.x * offsetTopY3);
            tBest.position = off;
            tBest.localScale = tBest.localScale * deviceScale;
        }

        if (topScore != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop4, boundTopArea.center.y);
            topScore.position = off;

            // 동적으로 배치할때 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
            topScore.localScale = new Vector2(topScore.localScale.x * deviceScale, topScore.localScale.y);
        }

        if (tStageTitle != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop5, boundTopArea.center.y + 2.0f * boundTopArea.extents.x * offsetTopY5);
            tStageTitle.position = off;

            // 동적으로 배치할때 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
            tStageTitle.localScale = tStageTitle.localScale * deviceScale;
        }

        if (tStage != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop6, boundTopArea.center.y + 2.0f * boundTopArea.extents.x * offsetTopY6);
            tStage.position = off;
            tStage.localScale = tStage.localScale * deviceScale;
        }

        // A gold panel, scaled along x only like the other panels.
        if (topGold != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop7, boundTopArea.center.y);

            topGold.position = off;

            // 동적으로 배치할때 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
            topGold.localScale = new Vector2(topGold.localScale.x * deviceScale, topGold.localScale.y);
        }

        if (tCoin != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop8, boundTopArea.center.y);
            tCoin.position = off;

            // 동적으로 배치할때 이전에 만든 좀비 디펜스 캔버스 스케일 다름.. 다른방식
            tCoin.localScale = tCoin.localScale * deviceScale;
        }

        // The pause button sits near the right edge at 0.94 of the width, centered vertically.
        if (pauseButton != null)
        {
            Bounds boundTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 off = new Vector2(boundTopArea.min.x + 2.0f * boundTopArea.extents.x * offsetTop9, boundTopArea.center.y);
            pauseButton.position = off;
            pauseButton.localScale = pauseButton.localScale * deviceScale;
        }
    }
}

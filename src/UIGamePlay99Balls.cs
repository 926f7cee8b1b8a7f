/*
 * Lays out and updates the in-game HUD for the 99balls, brickart and challenge modes: the score
 * and round texts, coin and ball counts, and the bag, speed, skip, undo and pause buttons. Awake
 * and Start subscribe handlers to events on GameDirector.Instance, its stage99balls, asset and
 * dialogs objects, and OnDestroy removes them again. UpdateSettings places and scales the HUD
 * pieces from the playground bounds and the screen aspect ratio, and it runs again on each
 * SettingChanged. Button state is refreshed after clicks, state, dialog and pause changes. Once a
 * second, Update counts down the paid speed-up time and turns the speed back down when that time
 * runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class UIGamePlay99Balls : MonoBehaviour
{
    /// <summary>
    /// Position of ScoreSlider, using the same scheme as the top offsets: X is a fraction of the
    /// top area's width from its left edge, and Y is a fraction of that same width added to the
    /// area's vertical center.
    /// </summary>
    public float offsetScoreX = 0.0f;
    public float offsetScoreY = 0.0f;

    /// <summary>
    /// Each X value is a fraction of the top area's width, measured from its left edge. For
    /// example, with min.x -2.8 and a width of 5.6, offsetTop9 0.94 puts the pause button at -2.8 +
    /// 5.6 * 0.94 = 2.464. In UpdateSettings, offsetTop0 places PlayGround_score_best and
    /// offsetTop4 places PlayGround_score.
    /// </summary>
    public float offsetTop0 = 0.125f; // PlayGround_score x
    public float offsetTop1 = 0.08f; // TextMaxTitle x
    public float offsetTop2 = 0.18f; // TextMaxNew x
    public float offsetTop3 = 0.125f; // TextMaxStage x
    public float offsetTop4 = 0.4f; // PlayGround_score_best x
    public float offsetTop5 = 0.4f; // TextStageTitle x
    public float offsetTop6 = 0.4f; // TextStage x
    public float offsetTop7 = 0.72f; // PlayGround_gold x
    public float offsetTop8 = 0.723f; // TextCoin x
    public float offsetTop9 = 0.94f; // ButtonPause x

    /// <summary>
    /// These Y values are also multiplied by the top area's width, not its height, and then added
    /// to its center.y. With a width of 5.6, offsetTopY1 0.04 lifts TextMaxTitle 0.224 units above
    /// the center.
    /// </summary>
    public float offsetTopY1 = 0.04f; // TextMaxTitle y
    public float offsetTopY2 = 0.037f; // TextMaxNew y
    public float offsetTopY3 = -0.02f; // TextMaxStage y
    public float offsetTopY5 = 0.04f; // TextStageTitle y
    public float offsetTopY6 = -0.015f; // TextStage y


    /// <summary>
    /// offsetBottom0, 1, 2 and 4 are fractions of the bottom area's width from its left edge.
    /// offsetBottom3 and offsetBottomY0 are plain world-unit offsets added to the bottom area's
    /// center.
    /// </summary>
    public float offsetBottom0 = 0.11f; // ButtonBag x
    public float offsetBottom1 = 0.75f; // ButtonSpeed x
    public float offsetBottom2 = 0.9f; // ButtonSkipNext x
    public float offsetBottom3 = -0.01f; // TextBalls x (TextBalls's center is the center of the bottom(underBoard) screen area.)
    public float offsetBottomY0 = 0.01f; // TextBalls y
    public float offsetBottom4 = 0.26f; // ButtonUndo x

    // Use this for initialization
    void Awake()
    {
        // turn off canvas setting to prevent accident popup
        GameObject uiObj = GameObject.Find("CanvasSettingChange");
        // The settings canvas may not exist in this scene, so the lookup is null-checked.
        if (uiObj != null)
        {
            uiObj.SetActive(false);
        }

        // These two are looked up here rather than in Start because OnRoundTextAppeared writes to
        // _TextMaxStage, and that handler is subscribed on the next line, before Start runs.
        _TextMaxStage = transform.Find("TextMaxStage");
        _TextStage = transform.Find("TextStage");

        // This subscription is made in Awake while the others are made in Start, so round-text
        // events raised between the two calls are already handled.
        GameDirector.Instance.stage99balls.RoundTextAppeared += OnRoundTextAppeared;
    }

    /// <summary>
    /// The order matters here: the child transforms must be cached before UpdateSettings,
    /// AssetUpdated, OnScoreChanged and checkButtonAvailable run, because those calls dereference
    /// the cached fields.
    /// </summary>
    void Start()
    {
        // for multi-language
        try
        {
            // If a child is missing, the resulting exception is swallowed by the empty catch. The
            // titles then keep their default text, and the rest of Start still runs.
            Text t1 = transform.Find("TextMaxTitle").GetComponent<Text>();
            Text t2 = transform.Find("TextStageTitle").GetComponent<Text>();
            // In brickart mode the titles are left as they are in the scene.
            if (GameDirector.Instance.GameMode == "99balls")
            {
                t1.text = RaldaNo.Lang.MText.GetStr("mode_99balls_title");
                t2.text = RaldaNo.Lang.MText.GetStr("mode_challenge_score");
            }
            else if (GameDirector.Instance.GameMode == "brickart")
            {
                // do nothing
            }
            else if (GameDirector.Instance.GameMode == "challenge")
            {
                t1.text = RaldaNo.Lang.MText.GetStr("mode_challenge_title");
                t2.text = RaldaNo.Lang.MText.GetStr("mode_challenge_score");
            }

            // KR is too long about text. so we reduce it's text size
            if (RaldaNo.Lang.MText.GetLangCode() == "kr")
            {
                // The 0.8 factor is applied once per Start on top of the existing scale.
                // UpdateSettings later multiplies by the aspect-ratio change, so the two scalings
                // combine.
                t1.transform.localScale = 0.8f * t1.transform.localScale;
                t2.transform.localScale = 0.8f * t2.transform.localScale;
            }
            else if (RaldaNo.Lang.MText.GetLangCode() == "jp")
            {
                t1.transform.localScale = 0.8f * t1.transform.localScale;
                t2.transform.localScale = 0.8f * t2.transform.localScale;
            }
        }
        catch (Exception)
        {
        }
        // Every handler subscribed here is removed in OnDestroy. A handler added here without a
        // matching removal there would keep this destroyed object referenced from GameDirector.
        GameDirector.Instance.SettingChanged += OnPlayGroundChanged;
        GameDirector.Instance.stage99balls.StateChanged += OnStateChanged;
        GameDirector.Instance.stage99balls.BallCountChanged += OnBallCountChanged;
        GameDirector.Instance.stage99balls.GetSessionScoreEvent().ScoreChanged += OnScoreChanged;
        GameDirector.Instance.stage99balls.BallShootStarted += OnBallShootStarted;
        GameDirector.Instance.asset.AssetChanged += OnAssetChanged;
        GameDirector.Instance.dialogs.DlgStateChanged += OnDlgStateChanged;
        GameDirector.Instance.PauseChanged += OnPauseChanged;

        // Cached for the handlers below. UpdateSettings does its own Find calls and does not use
        // these fields.
        _TextMaxNew = transform.Find("TextMaxNew");
        _TextCoin = transform.Find("TextCoin");
        _TextBalls = transform.Find("TextBalls");
        _ButtonBag = transform.Find("ButtonBag");
        _ButtonSpeed = transform.Find("ButtonSpeed");
        _ButtonSkipNext = transform.Find("ButtonSkipNext");
        _ButtonUndo = transform.Find("ButtonUndo");
        _ButtonPause = transform.Find("ButtonPause");

        // UpdateSettings multiplies the current scales by the change in scaleXY since its last
        // call, so repeated calls do not compound the scale. The same applies to OnValidate and
        // each SettingChanged.
        UpdateSettings();
        AssetUpdated();
        // Fills the ball count once at start; after that, OnBallCountChanged keeps it current.
        GameDirector.UpdateUIText(_TextBalls, GameDirector.Instance.stage99balls.countOfBalls.ToString());
        // Called directly with empty args to fill the current score, the max score and the slider
        // before any ScoreChanged event arrives.
        this.OnScoreChanged(this, System.EventArgs.Empty);
        GameDirector.Instance.stage99balls.UIBallDurationTextSizeAdjust();
        checkButtonAvailable();

        // for advertisement
        if (GameDirector.Instance.GameMode == "99balls")
        {
            // The banner that is shown depends on the mode. A mode outside these three shows no
            // banner.
            AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_99BALLS);
        }
        else if (GameDirector.Instance.GameMode == "brickart")
        {
            AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_BRICKART);
        }
        else if (GameDirector.Instance.GameMode == "challenge")
        {
            AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_CHALLENGE);
        }

        // isShow99BallsTut is static on GameDirector, so the all-clear tutorial is created at most
        // once while that flag stays true, and only if a prefab was assigned.
        if (!GameDirector.isShow99BallsTut && AllClearTutPref != null)
        {
            AllClearTutObj = Instantiate(AllClearTutPref, Vector2.zero, Quaternion.identity);
            // If the instantiated prefab has no TextAllClearTut child, Find returns null and
            // GetComponent throws. The clearTut null check only guards against a missing Text
            // component.
            Text clearTut = AllClearTutObj.transform.Find("TextAllClearTut").GetComponent<Text>();
            if (clearTut != null)
                clearTut.text = RaldaNo.Lang.MText.GetStr("99balls_info_allclear");
            GameDirector.isShow99BallsTut = true;
        }
    }

    /// <summary>
    /// accumulativeTime starts at 2, so CheckSpeedUp runs on the very first frame. Because the
    /// timer is reset to 0 instead of reduced by 1, each tick comes slightly more than one second
    /// after the previous one.
    /// </summary>
    private void Update()
    {
        accumulativeTime += Time.deltaTime;
        if (accumulativeTime > 1)
        {
            accumulativeTime = 0;
            CheckSpeedUp();
        }

        // Any primary mouse press or tap closes the tutorial overlay, wherever it lands.
        if (Input.GetMouseButtonDown(0) && AllClearTutObj != null)
        {
            Destroy(AllClearTutObj);
            AllClearTutObj = null;
        }
    }

    /// <summary>
    /// Runs in the editor whenever an offset is edited in the inspector. Because UpdateSettings
    /// applies only the change in scale, repeated validation does not compound the HUD scale.
    /// </summary>
    void OnValidate()
    {
        UpdateSettings();
    }

    void OnDestroy()
    {
        // All nine subscriptions made in Awake and Start are removed here, so the order of removal
        // does not matter.
        if (GameDirector.Instance != null)
        {
            GameDirector.Instance.SettingChanged -= OnPlayGroundChanged;
            GameDirector.Instance.stage99balls.StateChanged -= OnStateChanged;
            GameDirector.Instance.stage99balls.BallCountChanged -= OnBallCountChanged;
            GameDirector.Instance.stage99balls.GetSessionScoreEvent().ScoreChanged -= OnScoreChanged;
            GameDirector.Instance.stage99balls.BallShootStarted -= OnBallShootStarted;
            GameDirector.Instance.stage99balls.RoundTextAppeared -= OnRoundTextAppeared;
            GameDirector.Instance.asset.AssetChanged -= OnAssetChanged;
            GameDirector.Instance.dialogs.DlgStateChanged -= OnDlgStateChanged;
            GameDirector.Instance.PauseChanged -= OnPauseChanged;
        }

        // for advertisement
        if (GameDirector.Instance.GameMode == "99balls")
        {
            AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_99BALLS);
        }
        else if (GameDirector.Instance.GameMode == "brickart")
        {
            AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_BRICKART);
        }
        else if (GameDirector.Instance.GameMode == "challenge")
        {
            AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_CHALLENGE);
        }
    }

    void OnAssetChanged(object sender, System.EventArgs e)
    {
        AssetUpdated();
    }

    /// <summary>
    /// The "n0" format adds group separators and no decimals in the current culture, so 12345 shows
    /// as "12,345" under an English culture.
    /// </summary>
    void AssetUpdated()
    {
        GameDirector.UpdateUIText(_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));
    }

    /// <summary>
    /// The banner is hidden while any game dialog is open and shown again when none is open. The
    /// buttons are refreshed first, so pause becomes unavailable while a dialog is up.
    /// </summary>
    void OnDlgStateChanged(object sender, System.EventArgs e)
    {
        checkButtonAvailable();

        // for advertisement
        if (GameDirector.Instance.dialogs.IsDlgShowing() == true)
        {
            if (GameDirector.Instance.GameMode == "99balls")
            {
                AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_99BALLS);
            }
            else if (GameDirector.Instance.GameMode == "brickart")
            {
                AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_BRICKART);
            }
            else if (GameDirector.Instance.GameMode == "challenge")
            {
                AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_CHALLENGE);
            }
        }
        else
        {
            if (GameDirector.Instance.GameMode == "99balls")
            {
                AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_99BALLS);
            }
            else if (GameDirector.Instance.GameMode == "brickart")
            {
                AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_BRICKART);
            }
            else if (GameDirector.Instance.GameMode == "challenge")
            {
                AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_CHALLENGE);
            }
        }
    }

    void OnPauseChanged(object sender, System.EventArgs e)
    {
        checkButtonAvailable();
    }

    /// <summary>
    /// Called by the session score event and once from Start. It sets the slider to the score
    /// divided by 100, so a score of 45 gives 0.45.
    /// </summary>
    void OnScoreChanged(object sender, System.EventArgs e)
    {
        if (ScoreSlider != null)
        {
            int currScore = GameDirector.Instance.stage99balls.GetSessionScore().GetSessionScore();
            ScoreSlider.value = (float)currScore / (float)100;
        }

        // current score
        _TextStage.GetComponent<Text>().text = GameDirector.Instance.stage99balls.GetSessionScore().GetSessionScore().ToString();

        // max score
        if (GameDirector.Instance.GameMode == "99balls")
        {
            _TextMaxStage.GetComponent<Text>().text = GameDirector.Instance.stage99balls.GetSessionScore().GetStartScore().ToString();
        }
    }

    void OnBallShootStarted(object sender, GameStage99Balls.EventArgsBallShootStarted e)
    {
    }

    /// <summary>
    /// Writes "round / maxRound" to the top text. For example, round 3 of 10 shows "3 / 10".
    /// </summary>
    void OnRoundTextAppeared(object sender, GameStage99Balls.EventArgsRoundTextAppeared e)
    {
        // won't do anything in 99 Balls mode but please leave it

        if (GameDirector.Instance.GameMode == "brickart"
            || GameDirector.Instance.GameMode == "challenge")
        {
            _TextMaxStage.GetComponent<Text>().text = e.Round + " / " + e.MaxRound;
        }
    }

    /// <summary>
    /// Called on each stage state change. In brickart and challenge it overwrites the same text
    /// with the stage's tryCount over TRY_MAXCOUNT_BRICKART, so whichever of this method and
    /// OnRoundTextAppeared runs last decides what is shown.
    /// </summary>
    void UpdateShootCountText()
    {
        if (GameDirector.Instance.GameMode == "brickart"
            || GameDirector.Instance.GameMode == "challenge")
        {
            // shoot counter on top
            _TextMaxStage.GetComponent<Text>().text = GameDirector.Instance.stage99balls.tryCount.ToString() + " / " + GameStage99Balls.TRY_MAXCOUNT_BRICKART.ToString();
        }
    }

    void OnBallCountChanged(object sender, System.EventArgs e)
    {
        // The direct cast requires the stage to raise EventBallCountChanged. Any other EventArgs
        // type throws an InvalidCastException here.
        GameStage99Balls.EventBallCountChanged ev = (GameStage99Balls.EventBallCountChanged)e;

        bool bDoubled = GameDirector.Instance.stage99balls.isBallDouble;

        // While balls are in flight the label counts the balls still to be launched. Once the
        // player can shoot again, it shows the total owned.
        if (ev.IsReadyToShoot == false) // when ball is flying
        {
            _TextBalls.GetComponent<Text>().text = ev.remainedCounts.ToString();
        }
        else
        {
            _TextBalls.GetComponent<Text>().text = ev.ownedCounts.ToString();
        }

        // The colour follows the stage's isBallDouble flag at the moment the event arrives. The
        // count shown is the one the event carries.
        if (bDoubled)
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
        // update button state
        checkButtonAvailable();

        UpdateShootCountText();
    }

    /// <summary>
    /// Recomputes every HUD button from the current stage and dialog state. The bag button works
    /// only when the stage is ready to shoot and no item is in use. Because this method calls
    /// CheckSpeedUp, each refresh also uses up one speed-up second when speed-up is on and no
    /// dialog is open.
    /// </summary>
    void checkButtonAvailable()
    {
        // update button
        (_ButtonBag.GetComponent<Button>() as Selectable).interactable = (GameDirector.Instance.stage99balls.IsReadyToShoot() && (GameDirector.Instance.stage99balls.bItemUsing == false));
        CheckSpeedUp();
        (_ButtonSkipNext.GetComponent<Button>() as Selectable).interactable = GameDirector.Instance.stage99balls.IsReadyToSkipNext();
        (_ButtonUndo.GetComponent<Button>() as Selectable).interactable = GameDirector.Instance.stage99balls.IsReadyToUndo();
        // The interactable flag is read back here so the image tint always matches the state that
        // was just set: dark grey when disabled, white when enabled.
        if ((_ButtonUndo.GetComponent<Button>() as Selectable).interactable == false)
        {
            _ButtonUndo.GetComponent<Image>().color = new Color(0.1953125f, 0.1953125f, 0.1953125f);
        }
        else
        {
            _ButtonUndo.GetComponent<Image>().color = Color.white;
        }
        (_ButtonPause.GetComponent<Button>() as Selectable).interactable = (GameDirector.Instance.dialogs.IsDlgShowing() == false);
    }

    void OnPlayGroundChanged(object sender, System.EventArgs e)
    {
        UpdateSettings();
    }

    /// <summary>
    /// The msg strings come from the button OnClick bindings. An unknown msg runs no case but still
    /// refreshes the buttons and plays the click sound.
    /// </summary>
    public void OnClickButton(string msg)
    {
        // name of methods should be starting with 'game*'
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
            case "bagDialog":
                // The event is logged after the dialog opens. Its id is "0" in 99balls mode and
                // the current image-mode stage index in the other modes.
                GameDirector.Instance.dialogs.ShowGameDialog("CanvasBagDialog", true);
                Dictionary<string, string> parameters = EventLog.GetDefaultParam();
                string id = GameDirector.Instance.stage99balls.currentImageModeStageIndex.ToString();
                if (GameDirector.Instance.GameMode == "99balls")
                {
                    id = "0";
                    parameters.Add("button_name", "skill_99balls");
                }
                else if (GameDirector.Instance.GameMode == "brickart")
                {
                    parameters.Add("button_name", "skill_brickart");
                }
                else if (GameDirector.Instance.GameMode == "challenge")
                {
                    parameters.Add("button_name", "skill_challenge");
                }
                // unified v0.9.5
                parameters.Add("id", id);
                Sway.trackEvent("button_click", parameters);
                break;
        }

        checkButtonAvailable();
        GameDirector.Instance.PlaySoundButtonClick();
    }

    /// <summary>
    /// Runs about once a second from Update and on every checkButtonAvailable call. While speed-up
    /// is on and no dialog is open, each call takes one second from the stored speed-up time. When
    /// no time is left, the game speed is turned down. The button is refreshed in every case, even
    /// when paused by a dialog.
    /// </summary>
    void CheckSpeedUp()
    {
        if (GameDirector.Instance.dialogs.IsDlgShowing() == false
            && GameDirector.Instance.stage99balls.bVelocityMin == false)
        {
            if (GameDirector.Instance.asset.IsExistSpeedUpSeconds() == true)
            {
                GameDirector.Instance.asset.MinusSpeedUpSeconds();
            }
            else
            {
                TurnGameSpeedDown();
            }
        }

        UpdateSpeedUpButton();
    }

    /// <summary>
    /// The background is grey when the button is disabled, white at normal speed and yellow while
    /// speed-up is active. While speed-up time remains, the remaining time replaces the coin label.
    /// </summary>
    void UpdateSpeedUpButton()
    {
        Button btn = _ButtonSpeed.GetComponent<Button>();

        Image bgImage = _ButtonSpeed.GetComponent<Image>();
        if (btn.interactable == false)
        {
            bgImage.color = Color.gray;
        }
        else
        {
            if (GameDirector.Instance.stage99balls.bVelocityMin == true)
            {
                bgImage.color = Color.white;
            }
            else
            {
                bgImage.color = Color.yellow;
            }
        }

        Transform textTime = _ButtonSpeed.Find("TextTime");
        Transform textCoin = _ButtonSpeed.Find("TextCoin");

        if (GameDirector.Instance.asset.IsExistSpeedUpSeconds() == true)
        {
            textTime.gameObject.SetActive(true);

            int secs = GameDirector.Instance.asset.SpeedUpRemainedSeconds;
            // Only the minutes and seconds fields are formatted, so 125 seconds shows "02:05". Any
            // whole hours are not shown, so 3725 seconds also shows "02:05".
            TimeSpan t = new TimeSpan(0, 0, secs);
            GameDirector.UpdateUIText(textTime, string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds));

            textCoin.gameObject.SetActive(false);
        }
        else
        {
            textTime.gameObject.SetActive(false);

            textCoin.gameObject.SetActive(true);
        }
    }

    // turn on speed up
    void TurnGameSpeedUp()
    {
        if (GameDirector.Instance.stage99balls.bVelocityMin == false)
        {
            return;
        }

        string evName = "speedup";
        Dictionary<string, string> parameters = EventLog.GetDefaultParam();
        string id = GameDirector.Instance.stage99balls.currentImageModeStageIndex.ToString();
        if (GameDirector.Instance.GameMode == "99balls")
        {
            id = "0";
            parameters.Add("button_name", "speedup_99balls");
            evName = "gamespeedup_99balls";
        }
        else if (GameDirector.Instance.GameMode == "brickart")
        {
            parameters.Add("button_name", "speedup_brickart");
            evName = "gamespeedup_brickart";
        }
        else if (GameDirector.Instance.GameMode == "challenge")
        {
            parameters.Add("button_name", "speedup_challenge");
            evName = "gamespeedup_challenge";
        }
        // unified v0.9.5
        parameters.Add("id", id);
        Sway.trackEvent("button_click", parameters);

        if (GameDirector.Instance.asset.IsExistSpeedUpSeconds() == true)
        {
            _TurnGameSpeedUp();
        }
        else
        {
            // first time user see a advertisement for speedup
            if (GameDirector.Instance.asset.ConsumeCoin("speedup", 0) == true)
            {
                _TurnGameSpeedUpFirst();
            }
            else
            {
                // Pause(false) is called before the shop dialog opens, on both this path and the
                // undo path.
                GameDirector.Instance.Pause(false);
                GameObject shopDlgObj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
            }
        }
    }

    void _TurnGameSpeedUpFirst()
    {
        // The speed-up seconds must be granted before _TurnGameSpeedUp runs, because that method's
        // UpdateSpeedUpButton call reads the remaining time to choose between the timer and the
        // coin label.
        GameDirector.Instance.asset.SetSpeedUpSeconds();
        _TurnGameSpeedUp();

        // for track reward advertisement
        Dictionary<string, string> parameters = EventLog.GetDefaultParam();
        if (GameDirector.Instance.GameMode == "99balls")
        {
            parameters.Add("ad_info", "gamespeedup_99balls");
        }
        else if (GameDirector.Instance.GameMode == "brickart")
        {
            parameters.Add("ad_info", "gamespeedup_brickart");
        }
        else if (GameDirector.Instance.GameMode == "challenge")
        {
            parameters.Add("ad_info", "gamespeedup_challenge");
        }
        Sway.trackEvent("reward_ad", parameters);
    }

    void _TurnGameSpeedUp()
    {
        // The flag is cleared before the skill branch, so InstallBallSkillSpeed runs with speed-up
        // already marked as on. Balls whose skillId is 1 take their speed from that call; all
        // other balls get MaxVelocityOfBalls directly.
        GameDirector.Instance.stage99balls.bVelocityMin = false;
        BallsManager.BallInfo selectedBallInfo = BallsManager.Instance.GetSelectedBallInfo();
        if (selectedBallInfo.skillId == 1)
        {
            GameDirector.Instance.stage99balls.InstallBallSkillSpeed();
        }
        else
        {
            GameDirector.Instance.stage99balls.velocityOfBalls = GameDirector.Instance.stage99balls.MaxVelocityOfBalls;
        }
        UpdateSpeedUpButton();
    }

    /// <summary>
    /// Mirrors _TurnGameSpeedUp: the guard makes repeated calls harmless, and the flag is set
    /// before InstallBallSkillSpeed or MinVelocityOfBalls is applied. The click is logged only when
    /// the speed actually changes.
    /// </summary>
    void TurnGameSpeedDown() // turn off speed up
    {
        if (GameDirector.Instance.stage99balls.bVelocityMin == true)
        {
            return;
        }

        // CheckSpeedUp checks this flag, so once it is set, the countdown stops using up speed-up
        // seconds.
        GameDirector.Instance.stage99balls.bVelocityMin = true;

        BallsManager.BallInfo selectedBallInfo = BallsManager.Instance.GetSelectedBallInfo();
        if (selectedBallInfo.skillId == 1)
        {
            GameDirector.Instance.stage99balls.InstallBallSkillSpeed();
        }
        else
        {
            GameDirector.Instance.stage99balls.velocityOfBalls = GameDirector.Instance.stage99balls.MinVelocityOfBalls;
        }

        Dictionary<string, string> parameters = EventLog.GetDefaultParam();
        string id = GameDirector.Instance.stage99balls.currentImageModeStageIndex.ToString();
        if (GameDirector.Instance.GameMode == "99balls")
        {
            id = "0";
            parameters.Add("button_name", "speeddown_99balls");
        }
        else if (GameDirector.Instance.GameMode == "brickart")
        {
            parameters.Add("button_name", "speeddown_brickart");
        }
        else if (GameDirector.Instance.GameMode == "challenge")
        {
            parameters.Add("button_name", "speeddown_challenge");
        }
        // unified v0.9.5
        parameters.Add("id", id);
        Sway.trackEvent("button_click", parameters);
    }

    /// <summary>
    /// The click is logged before ConsumeCoin, so the event is recorded even when the undo falls
    /// through to the shop dialog.
    /// </summary>
    void gameUndo()
    {
        Dictionary<string, string> parameters = EventLog.GetDefaultParam();
        string id = GameDirector.Instance.stage99balls.currentImageModeStageIndex.ToString();
        if (GameDirector.Instance.GameMode == "99balls")
        {
            id = "0";
            parameters.Add("button_name", "undo_99balls");
        }
        else if (GameDirector.Instance.GameMode == "brickart")
        {
            parameters.Add("button_name", "undo_brickart");
        }
        else if (GameDirector.Instance.GameMode == "challenge")
        {
            parameters.Add("button_name", "undo_challenge");
        }
        // unified v0.9.5
        parameters.Add("id", id);
        Sway.trackEvent("button_click", parameters);

        // The undo runs only when ConsumeCoin returns true. Whether the undo is allowed at all is
        // decided earlier, by the interactable flag that checkButtonAvailable sets from
        // IsReadyToUndo.
        if (GameDirector.Instance.asset.ConsumeCoin("undo", 0) == true)
        {
            _gameUndoAction();
        }
        else
        {
            GameDirector.Instance.Pause(false);
            GameObject shopDlgObj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
        }
    }
    void _gameUndoAction()
    {
        GameDirector.Instance.stage99balls.UndoGame();
    }

    /// <summary>
    /// The bVelocityMin flag decides the direction. Each of the two methods it calls also checks
    /// the flag on its own, so a stale call does nothing.
    /// </summary>
    void gameSpeedToggle()
    {
        if (GameDirector.Instance.stage99balls.bVelocityMin == true)
        {
            TurnGameSpeedUp();
        }
        else
        {
            TurnGameSpeedDown();
        }
    }

    // remove on-air balls
    void gameRemoveBalls()
    {
        GameDirector.Instance.stage99balls.GatherBallsAndGoNext();
    }

    /// <summary>
    /// Returns early when there is no GameDirector or playground setting yet. This covers
    /// OnValidate in the editor and any call made before setup. Backgrounds are stretched to fit
    /// the playground bounds exactly. Buttons and texts are placed by the offset fields and
    /// rescaled only by the aspect-ratio change since the last call.
    /// </summary>
    void UpdateSettings()
    {
        if (GameDirector.Instance == null || GameDirector.Instance.playgroundSetting == null)
        {
            return;
        }

        Transform trBg = transform.Find("PlayGround");
        Transform trBgOver = transform.Find("PlayGround_over");
        Transform trBgBottom = transform.Find("PlayGround_bottom");
        Transform trBgBottomBall = transform.Find("PlayGround_bottomball");

        Transform trTextBalls = transform.Find("TextBalls");
        Transform trButtonBag = transform.Find("ButtonBag");
        Transform trButtonSpeed = transform.Find("ButtonSpeed");
        Transform trButtonSkipNext = transform.Find("ButtonSkipNext");
        Transform trButtonUndo = transform.Find("ButtonUndo");

        Transform trTopPlayGround = transform.Find("PlayGround_top");
        Transform trGoldPlayGround = transform.Find("PlayGround_gold");
        Transform trScorePlayGround = transform.Find("PlayGround_score");
        Transform trScoreBestPlayGround = transform.Find("PlayGround_score_best");

        Transform trTextMaxTitle = transform.Find("TextMaxTitle");
        Transform trTextMaxNew = transform.Find("TextMaxNew");
        Transform trTextMaxStage = transform.Find("TextMaxStage");
        Transform trTextStageTitle = transform.Find("TextStageTitle");
        Transform trTextStage = transform.Find("TextStage");
        Transform trTextCoin = transform.Find("TextCoin");
        Transform trButtonPause = transform.Find("ButtonPause");

        // The ratio is always short side over long side, so portrait and landscape give the same
        // value. Both 1080x2340 and 2340x1080 give about 0.4615.
        float ratio = (float)Screen.width / Screen.height;
        if (Screen.width == Math.Max(Screen.width, Screen.height))
        {
            ratio = 1 / ratio;
        }

        // targetScaleXY is 1 at 9:16. On a 1080x2340 screen it is about 0.82, which shrinks the HUD on
        // taller screens. scaleXY is the change from the scale already applied.
        float targetScaleXY = ratio * (16f / 9f);
        // On the first call _appliedScaleXY is 1, so scaleXY equals the target. If the screen
        // later changes from 1080x2340 to 1080x1920, the target becomes 1 and scaleXY is 1 /
        // 0.8205, about 1.219, which restores the original size.
        float scaleXY = targetScaleXY / _appliedScaleXY;
        _appliedScaleXY = targetScaleXY;

        if (trBg != null)
        {
            SpriteRenderer sr = trBg.gameObject.GetComponent<SpriteRenderer>();

            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundFullArea;
            Vector2 desiredSize = new Vector2(boundPlayArea.extents.x * 2, boundPlayArea.extents.y * 2);

            // The scale is the desired world size divided by the sprite's own size. An area 5.6
            // wide over a sprite 2 units wide gives an x scale of 2.8, and the y scale is worked
            // out the same way from the heights.
            Vector2 targetSpriteSize = new Vector2(desiredSize.x / (sr.sprite.bounds.extents.x * 2), desiredSize.y / (sr.sprite.bounds.extents.y * 2));
            trBg.localScale = targetSpriteSize;
            trBg.position = boundPlayArea.center;
        }
        if (trBgOver != null)
        {
            SpriteRenderer sr = trBgOver.gameObject.GetComponent<SpriteRenderer>();

            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundFullArea;
            Vector2 desiredSize = new Vector2(boundPlayArea.extents.x * 2, boundPlayArea.extents.y * 2);

            // Both axes use the width ratio, so this overlay keeps its aspect ratio and fills the
            // full area's width. It is then positioned relative to the bottom edge of that area
            // rather than its center.
            Vector2 targetSpriteSize = new Vector2(desiredSize.x / (sr.sprite.bounds.extents.x * 2), desiredSize.x / (sr.sprite.bounds.extents.x * 2));
            trBgOver.localScale = targetSpriteSize;

            Vector2 tempPosOver = new Vector2(boundPlayArea.center.x, boundPlayArea.min.y + sr.sprite.bounds.extents.y * targetSpriteSize.y / 2f);
            trBgOver.position = tempPosOver;
        }

        if (trBgBottom != null)
        {
            SpriteRenderer sr = trBgBottom.gameObject.GetComponent<SpriteRenderer>();

            Bounds bunBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
            Vector2 desiredSize = new Vector2(bunBottomArea.extents.x * 2, bunBottomArea.extents.y * 2);

            Vector2 targetSpriteSize = new Vector2(desiredSize.x / (sr.sprite.bounds.extents.x * 2), desiredSize.y / (sr.sprite.bounds.extents.y * 2));
            trBgBottom.localScale = targetSpriteSize;
            trBgBottom.position = bunBottomArea.center;
        }

        if (trBgBottomBall != null)
        {
            SpriteRenderer sr = trBgBottomBall.gameObject.GetComponent<SpriteRenderer>();

            Bounds bunBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
            Vector2 desiredSize = new Vector2(bunBottomArea.extents.x * 2, bunBottomArea.extents.y * 2);

            // This sprite is scaled uniformly by the bottom area's height, so it keeps its
            // proportions and fills the strip vertically.
            Vector2 targetSpriteSize = new Vector2(desiredSize.y / (sr.sprite.bounds.extents.y * 2), desiredSize.y / (sr.sprite.bounds.extents.y * 2));
            trBgBottomBall.localScale = targetSpriteSize;
            trBgBottomBall.position = bunBottomArea.center;
        }

        if (trTextBalls != null)
        {
            Bounds bunBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
            // The offsets here are added in world units to the bottom area's center. They are not
            // fractions like the offsets used for the buttons.
            trTextBalls.position = new Vector2(bunBottomArea.center.x + offsetBottom3, bunBottomArea.center.y + offsetBottomY0);
            trTextBalls.localScale = trTextBalls.localScale * scaleXY;
        }

        if (trButtonBag != null)
        {
            Bounds bunBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
            // Each bottom button sits on the bottom area's vertical center, at a fraction of its
            // width. For example, with min.x -2.8 and width 5.6, offsetBottom1 0.75 gives -2.8 +
            // 4.2 = 1.4.
            Vector2 newPos = new Vector2(bunBottomArea.min.x + 2 * bunBottomArea.extents.x * offsetBottom0, bunBottomArea.center.y);
            trButtonBag.localScale = trButtonBag.localScale * scaleXY;
            trButtonBag.position = newPos;
        }

        if (trButtonSpeed != null)
        {
            Bounds bunBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
            Vector2 newPos = new Vector2(bunBottomArea.min.x + 2 * bunBottomArea.extents.x * offsetBottom1, bunBottomArea.center.y);
            trButtonSpeed.position = newPos;
            trButtonSpeed.localScale = trButtonSpeed.localScale * scaleXY;
        }

        if (trButtonSkipNext != null)
        {
            Bounds bunBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
            Vector2 newPos = new Vector2(bunBottomArea.min.x + 2 * bunBottomArea.extents.x * offsetBottom2, bunBottomArea.center.y);
            trButtonSkipNext.position = newPos;
            trButtonSkipNext.localScale = trButtonSkipNext.localScale * scaleXY;
        }

        if (trButtonUndo != null)
        {
            Bounds bunBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
            Vector2 newPos = new Vector2(bunBottomArea.min.x + 2 * bunBottomArea.extents.x * offsetBottom4, bunBottomArea.center.y);
            trButtonUndo.position = newPos;
            trButtonUndo.localScale = trButtonUndo.localScale * scaleXY;
        }

        if (trTopPlayGround != null)
        {
            SpriteRenderer sr = trTopPlayGround.gameObject.GetComponent<SpriteRenderer>();

            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 desiredSize = new Vector2(boundPlayArea.extents.x * 2, boundPlayArea.extents.y * 2);

            Vector2 targetSpriteSize = new Vector2(desiredSize.x / (sr.sprite.bounds.extents.x * 2), desiredSize.y / (sr.sprite.bounds.extents.y * 2));
            trTopPlayGround.localScale = targetSpriteSize;
            trTopPlayGround.position = boundPlayArea.center;
        }

        if (trScoreBestPlayGround != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop0, boundPlayArea.center.y);
            trScoreBestPlayGround.position = newPos;
            // Only the x scale follows the aspect-ratio change here. The y scale is kept, so this
            // backing sprite gets narrower or wider without changing height. The same applies to
            // PlayGround_score and PlayGround_gold.
            trScoreBestPlayGround.localScale = new Vector2(trScoreBestPlayGround.localScale.x * scaleXY, trScoreBestPlayGround.localScale.y);
        }

        if (trTextMaxTitle != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            // The vertical offset is taken from the top area's width, so text positions keep their
            // proportion to the screen width rather than to the height of the top strip.
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop1, boundPlayArea.center.y + 2 * boundPlayArea.extents.x * offsetTopY1);
            trTextMaxTitle.position = newPos;
            trTextMaxTitle.localScale = trTextMaxTitle.localScale * scaleXY;
        }

        if (trTextMaxNew != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop2, boundPlayArea.center.y + 2 * boundPlayArea.extents.x * offsetTopY2);
            trTextMaxNew.position = newPos;
            trTextMaxNew.localScale = trTextMaxNew.localScale * scaleXY;
        }

        if (trTextMaxStage != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop3, boundPlayArea.center.y + 2 * boundPlayArea.extents.x * offsetTopY3);
            trTextMaxStage.position = newPos;
            trTextMaxStage.localScale = trTextMaxStage.localScale * scaleXY;
        }

        if (trScorePlayGround != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop4, boundPlayArea.center.y);
            trScorePlayGround.position = newPos;
            trScorePlayGround.localScale = new Vector2(trScorePlayGround.localScale.x * scaleXY, trScorePlayGround.localScale.y);
        }

        if (trTextStageTitle != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop5, boundPlayArea.center.y + 2 * boundPlayArea.extents.x * offsetTopY5);
            trTextStageTitle.position = newPos;
            trTextStageTitle.localScale = trTextStageTitle.localScale * scaleXY;
        }

        if (trTextStage != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop6, boundPlayArea.center.y + 2 * boundPlayArea.extents.x * offsetTopY6);
            trTextStage.position = newPos;
            trTextStage.localScale = trTextStage.localScale * scaleXY;
        }

        if (trGoldPlayGround != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop7, boundPlayArea.center.y);
            trGoldPlayGround.position = newPos;
            trGoldPlayGround.localScale = new Vector2(trGoldPlayGround.localScale.x * scaleXY, trGoldPlayGround.localScale.y);
        }

        if (trTextCoin != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop8, boundPlayArea.center.y);
            trTextCoin.position = newPos;
            trTextCoin.localScale = trTextCoin.localScale * scaleXY;
        }

        if (trButtonPause != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetTop9, boundPlayArea.center.y);
            trButtonPause.position = newPos;
            trButtonPause.localScale = trButtonPause.localScale * scaleXY;
        }

        if (ScoreSlider != null)
        {
            Bounds boundPlayArea = GameDirector.Instance.playgroundSetting.boundTopArea;
            // The slider uses offsetScoreX and offsetScoreY under the same width-based scheme as
            // the top texts. With the default offsets of 0, it sits on the top area's left edge at
            // its vertical center.
            Vector2 newPos = new Vector2(boundPlayArea.min.x + 2 * boundPlayArea.extents.x * offsetScoreX, boundPlayArea.center.y + 2 * boundPlayArea.extents.x * offsetScoreY);
            (ScoreSlider as Slider).transform.position = newPos;
            (ScoreSlider as Slider).transform.localScale = (ScoreSlider as Slider).transform.localScale * scaleXY;
        }
    }

    /// <summary>
    /// These are cached in Awake and Start and used by the event handlers. They are null if the
    /// named child is missing from the canvas.
    /// </summary>
    private Transform _TextMaxNew;
    private Transform _TextMaxStage;
    private Transform _TextStage;
    private Transform _TextCoin;
    private Transform _TextBalls;
    private Transform _ButtonBag;
    private Transform _ButtonSpeed;
    private Transform _ButtonSkipNext;
    private Transform _ButtonUndo;
    private Transform _ButtonPause;
    /// <summary>
    /// Assigned in the inspector. It may be left empty, and then the slider updates in
    /// OnScoreChanged and UpdateSettings are skipped.
    /// </summary>
    public Slider ScoreSlider;
    public GameObject AllClearTutPref;
    /// <summary>
    /// Holds the tutorial instance that Update destroys on the first press. It is null when no
    /// tutorial is showing.
    /// </summary>
    private GameObject AllClearTutObj;

    private Color _normalColor = new Color(0.3984375f, 0.25390625f, 0.15234375f);
    /// <summary>
    /// Halfway between Unity's red and yellow, giving an orange tint for doubled balls.
    /// </summary>
    private Color _doubleColor = Color.Lerp(Color.red, Color.yellow, 0.5f);
    /// <summary>
    /// Seconds since the last CheckSpeedUp tick. It starts above the 1-second threshold so the
    /// first tick happens on the first frame.
    /// </summary>
    private float accumulativeTime = 2;
    /// <summary>
    /// The HUD scale already applied, kept so that UpdateSettings multiplies by only the difference
    /// each time.
    /// </summary>
    private float _appliedScaleXY = 1f;
}

/*
 * Drives the main menu canvas: it caches its child buttons and labels, keeps them in step with the
 * shared asset state, open dialogs and network reachability, and routes each button press to a
 * dialog, a store purchase, an ad or a scene load. Awake wires the canvas camera and registers
 * ball and foreground callbacks, then Start caches the child transforms that the later methods
 * read, so those methods assume Start has run. After that, asset and dialog events refresh the
 * display on demand, while Update polls the gift timer, online buttons and new-ball badge about
 * once a second. Map-based game modes set GameDirector.Instance.GameMode, open a map dialog and
 * load a scene only when that map raises Closed with a chosen stage. OnDestroy removes the
 * handlers this component added to long-lived singletons.
 */
using UnityEngine;
using UnityEngine.UI;
using com.ixdenia;
using System;
using Prime31;

public class UIMainMapBuilder : MonoBehaviour
{
    /// <summary>
    /// Label whose text comes from the localized string table in Start; for the jp language code
    /// its font size is set to 22.
    /// </summary>
    public Text FBBubble;
    /// <summary>
    /// Seconds since the last polling pass in Update. Starting at 1.0 means the first frame with a
    /// positive deltaTime already exceeds the threshold, so the gift, online and new-ball checks
    /// run at once rather than one second later.
    /// </summary>
    float accumulativeTime = 1.0f;
    /// <summary>
    /// Cached children located by path in Start. transform.Find returns null when a path is
    /// missing, and only some methods below test for null before use.
    /// </summary>
    Transform _TextCoin;
    Transform _TextCoinNeedSkip;
    Transform _TextStageToSkip;
    Transform _TextGiftTimeRemain;
    Transform _ImageLockSkip;
    Transform _ButtonGift;
    Transform _ButtonStart;
    Transform _ButtonSkipStart;
    Transform _ButtonRank;
    Transform _ButtonGoogle;
    Transform _ButtonAchivement;
    Transform _ButtonShop;
    Transform _ButtonCredit;
    Transform _ButtonSnsStar;
    Transform _ButtonBalls;
    Transform _ButtonAd;
    Transform _ButtonNoAds;
    private static System.Action<bool> updateEmailCertifiedCallback;
    private static System.EventHandler updateEmailCertifiedCallbackError;
    private static System.Action<bool> updateLevelCallback;
    private static System.Action<bool> initializeRankingCallback;

    // Use this for initialization
    void Start()
    {
		FBBubble.text = RaldaNo.Lang.MText.GetStr ("facebook_main_des");
		if (RaldaNo.Lang.MText.GetLangCode() == "jp") {
			FBBubble.fontSize = 22;
		}

		// Paths are relative to this canvas; the two skip labels sit under ButtonSkipStart, so
		// they are found through that button's path.
		_TextCoin = transform.Find("TextCoin");
        _TextCoinNeedSkip = transform.Find("ButtonSkipStart/TextCoinNeedSkip");
        _TextStageToSkip = transform.Find("ButtonSkipStart/TextStageToSkip");
        _ImageLockSkip = transform.Find("ImageLockSkip");
        _TextGiftTimeRemain = transform.Find("TextGiftTimeRemain");

        _ButtonGift = transform.Find("ButtonGift");
        _ButtonStart = transform.Find("ButtonStart");
        _ButtonSkipStart = transform.Find("ButtonSkipStart");
        _ButtonRank = transform.Find("ButtonRank");
        _ButtonGoogle = transform.Find("ButtonGoogle");
        _ButtonAchivement = transform.Find("ButtonAchievement");
        _ButtonShop = transform.Find("ButtonShop");
        _ButtonCredit = transform.Find("ButtonCredit");
        _ButtonSnsStar = transform.Find("ButtonSnsStar");
        _ButtonBalls = transform.Find("ButtonBalls");
        _ButtonAd = transform.Find("ButtonAd");
        _ButtonNoAds = transform.Find("ButtonNoAds");

        // Shows the current coin count before any AssetChanged event arrives.
        AssetUpdated();

        

        // Subscriptions to long-lived singletons; each is removed again in OnDestroy so the
        // singletons do not call into a destroyed component.
        GameDirector.Instance.asset.AssetChanged += OnAssetChanged;
        GameDirector.Instance.dialogs.DlgStateChanged += OnDlgStateChanged;
        NativePlugins.Instance.AuthenticateSucceed += OnAuthenticateSucceed;
        
        // Must run after the transforms above are cached, since it reads several of them without
        // null checks.
        CheckButtonAvailable();

        // The no-ads button is hidden here for the initial state and again in OnAssetChanged if
        // the flag changes later.
        if (GameDirector.Instance.asset.isNoAds)
            _ButtonNoAds.gameObject.SetActive(false);

        // At most one startup popup is shown: the star dialog is considered only when the like
        // dialog was not. Example: MaxStage 60 with the like popup not yet shown and no reward
        // taken shows only the like dialog; once either like flag is set, the star dialog appears
        // if its own flag is still false.
        bool showSomething = false;
        if ( GameDirector.Instance.asset.isShowFacebookPopup == false && GameDirector.Instance.asset.isGetRewardFacebook == false && GameDirector.Instance.asset.MaxStage >= 2 )
        {
            showSomething = true;
            GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasFacebookLikeDialog");
            UIGameFacebookLike like = (UIGameFacebookLike)dlg.GetComponent<UIGameFacebookLike>();
            // The handler detaches itself in OnFacebookReward, so one reward leads to one deferred
            // reward display.
            like.GetReward += OnFacebookReward;
        }
        if (showSomething == false && GameDirector.Instance.asset.isShowStarPopup == false && GameDirector.Instance.asset.MaxStage >= 50)
        {
            // Tags the review dialog source as popup_stage; ClickSnsStar sets the same property to
            // main before opening the same dialog.
            GameDirector.Instance.asset.EventLogReviewStarFromIn = "popup_stage";
            GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasStarDialog");
        }

        if(GameDirector.Instance.asset.gameCount == 0)
        {


        }

    }

    /// <summary>
    /// Runs when the like dialog grants its reward; the sender is expected to be the
    /// UIGameFacebookLike that raised the event, and the reward display itself is deferred to the
    /// next app resume.
    /// </summary>
    void OnFacebookReward(System.Object sender, System.EventArgs e)
    {
        UIGameFacebookLike like = sender as UIGameFacebookLike;
        like.GetReward -= OnFacebookReward;
        GameDirector.Instance.LetFBRewardShowOnNextResume();
    }

    // Update is called once per frame
    void Update()
    {
        // Polling is throttled to roughly once per second because the counter resets to zero; with
        // 0.016 s frames, 63 frames give 1.008 s, so the checks run about every 63 frames.
        accumulativeTime += Time.deltaTime;
        if (accumulativeTime > 1.0f)
        {
            accumulativeTime = 0f;
            CheckGiftAvailable();
            CheckGoogleAvailable();
            CheckNewBallGet();
        }
    }

    void Awake()
    {
        // The canvas lives on this same GameObject; its worldCamera is pointed at the object named
        // Main Camera, which must exist, or Find returns null and the GetComponent call throws.
        GameObject canvasMain = this.GetComponent<Canvas>().gameObject;
        canvasMain.GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        // Reachability is only logged here; enabling of the online buttons happens in
        // CheckGoogleAvailable.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
        }

        GameDirector.Instance.asset.SelectedBallChanged += OnSelectedBallChanged;
        // OnAssetLoadingFinished sets the ball icon once asset data has loaded.
        GameDirector.Instance.asset.RunAfterLoad(OnAssetLoadingFinished);
        GameDirector.Instance.AppForegrounded += GameDirector_Instance_AppForegrounded;

        // Starts a fresh load of the PvP player list only when a loader exists and is neither
        // loaded nor in progress, so re-entering the menu does not start a second concurrent load.
        if (GameDirector.Instance.pvpplayerlistloader != null && GameDirector.Instance.pvpplayerlistloader.isLoaded == false && GameDirector.Instance.pvpplayerlistloader.isLoading == false)
        {
            GameDirector.Instance.pvpplayerlistloader.Clean();
            GameDirector.Instance.pvpplayerlistloader.Load();
        }
    }

    /// <summary>
    /// Handles AppForegrounded by resuming the director and hiding its loading view.
    /// </summary>
    private void GameDirector_Instance_AppForegrounded(object sender, System.EventArgs e)
    {
        GameDirector.Instance.Resume();
        GameDirector.Instance.HideLoadingView();
    }

    /// <summary>
    /// Both this and OnAssetLoadingFinished refresh the ball button image from the currently
    /// selected ball.
    /// </summary>
    private void OnSelectedBallChanged(object sender, System.EventArgs e)
    {
        setBallButtonIcon();
    }

    void OnAssetLoadingFinished(object sender, System.EventArgs e)
    {
        setBallButtonIcon();
    }

    /// <summary>
    /// Detaches the handlers registered in Awake and Start from the asset, dialogs, GameDirector
    /// and NativePlugins singletons, which outlive this canvas.
    /// </summary>
    void OnDestroy()
    {
        GameDirector.Instance.asset.LoadingFinished -= OnAssetLoadingFinished;
        GameDirector.Instance.asset.SelectedBallChanged -= OnSelectedBallChanged;

        GameDirector.Instance.asset.AssetChanged -= OnAssetChanged;
        GameDirector.Instance.dialogs.DlgStateChanged -= OnDlgStateChanged;
        NativePlugins.Instance.AuthenticateSucceed -= OnAuthenticateSucceed;
        GameDirector.Instance.AppForegrounded -= GameDirector_Instance_AppForegrounded;
    }

    /// <summary>
    /// Recomputes interactable flags: most buttons are disabled while any dialog is showing, and
    /// the gift button also needs a ready gift. Skip and gift details depend on asset data, so they
    /// are refreshed only once the asset reports isLoaded.
    /// </summary>
    void CheckButtonAvailable()
    {
        _ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();
        _ButtonStart.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonSkipStart.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonRank.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonAchivement.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonShop.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonCredit.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonSnsStar.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonBalls.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonAd.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonNoAds.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();

        if (GameDirector.Instance.asset.isLoaded)
        {
            UpdateSkipUI();
            CheckGiftAvailable();
        }

        // CheckGoogleAvailable runs last and overwrites the rank and achievement flags set above
        // with a value based only on reachability, so while online those two stay interactable
        // even with a dialog open.
        CheckGoogleAvailable();
    }

    /// <summary>
    /// Asset changes update the coin label and hide the no-ads button once isNoAds becomes true;
    /// nothing here shows the button again.
    /// </summary>
    void OnAssetChanged(object sender, System.EventArgs e)
    {
        AssetUpdated();
        if (GameDirector.Instance.asset.isNoAds)
             _ButtonNoAds.gameObject.SetActive(false);
    }

    void AssetUpdated()
    {
        // The n0 format gives group separators and no decimals, for example 12345 becomes 12,345
        // under an English culture.
        GameDirector.UpdateUIText(_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));

    }

    /// <summary>
    /// Dialogs opening or closing change which buttons may be pressed, and the SNS/star button
    /// re-checks its own state; that button is found by path again here rather than through
    /// _ButtonSnsStar.
    /// </summary>
    void OnDlgStateChanged(object sender, System.EventArgs e)
    {
        CheckButtonAvailable();

        UIButtonSnsStar snsStarButton = transform.Find("ButtonSnsStar").GetComponent<UIButtonSnsStar>();
        snsStarButton.CheckButtonState();
    }

    void OnAuthenticateSucceed(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Switches the skip-start button between unlocked and locked. Unlocked hides the lock image
    /// and shows the coin cost as a negative number plus the target stage, e.g. a skip cost of 500
    /// displays -500; locked shows the lock image, clears both labels and disables the button.
    /// </summary>
    void UpdateSkipUI()
    {
        if (GameDirector.Instance.asset.IsSkipStageAvailable() == true)
        {
            if (_ImageLockSkip != null)
                _ImageLockSkip.gameObject.SetActive(false);
            GameDirector.UpdateUIText(_TextCoinNeedSkip, (-1 * GameDirector.Instance.asset.GetSkipCoin()).ToString("n0"));
            GameDirector.UpdateUIText(_TextStageToSkip, GameDirector.Instance.asset.GetSkipStage().ToString("n0"));

            if (_ButtonSkipStart != null)
                _ButtonSkipStart.GetComponent<Button>().interactable = true;
        }
        else
        {
            if (_ImageLockSkip != null)
                _ImageLockSkip.gameObject.SetActive(true);
            GameDirector.UpdateUIText(_TextCoinNeedSkip, string.Empty);
            GameDirector.UpdateUIText(_TextStageToSkip, string.Empty);

            if (_ButtonSkipStart != null)
                _ButtonSkipStart.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Opens the achievements UI, signing in first when not yet authenticated; in that branch the
    /// UI is requested from inside the Authenticate callback.
    /// </summary>
    public void ClickGoogleGameService()
    {
        Debug.Log("click google game service");
        GameDirector.Instance.PlaySoundButtonClick();

        if (RaldaNo.Auth.Auth.IsAuthenticated() == false)
        {
            RaldaNo.Auth.Auth.Authenticate((bool bSuccess) =>
            {
                RaldaNo.Auth.Auth.ShowAchievementsUI();
            });
        }
        else
        {
            RaldaNo.Auth.Auth.ShowAchievementsUI();
        }

    }

    /// <summary>
    /// Classic start: if a recent unfinished game is saved, the continue dialog decides between a
    /// new and a resumed game; otherwise a new game starts at once.
    /// </summary>
    public void ClickGame()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        GameDirector.Instance.GameMode = "classic";

        if (SavedGameManager.IsExistRecentlyUnfinishedGame())
        {
            UIPopupContinue a = GameDirector.Instance.dialogs.ShowGameDialog<UIPopupContinue>("CanvasContinue");

            // The closed arguments are cast to EventArgsClosedContinue; any action other than the
            // two classic ones is only logged and no scene loads.
            a.Closed += delegate(System.Object sender, UIDialogBase.EventArgsClosed closedArgs)
            {
                UIPopupContinue.EventArgsClosedContinue arg = closedArgs as UIPopupContinue.EventArgsClosedContinue;
                if (arg.action == UIPopupContinue.ACTIONS.ACTION_GAME_CLASSIC_NEW)
                {
                    StartGameClassicNew();
                }
                else if (arg.action == UIPopupContinue.ACTIONS.ACTION_GAME_CLASSIC_CONTINUE)
                {
                    StartGameClassicContinue();
                }
                else
                {
                    Debug.LogWarningFormat("Not Defined Dialog action received: {0}", arg.action.ToString());
                }
            };
        }
        else
        {
            StartGameClassicNew();
        }
    }

    /// <summary>
    /// Logs the choice, resets the start state with InitStartCondition and loads the play scene;
    /// StartGameClassicContinue differs only by calling StartContinue instead.
    /// </summary>
    private void StartGameClassicNew()
    {
        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "start_classic_new");
        Sway.trackEvent("button_click", param);


        GameDirector.Instance.asset.InitStartCondition();
        GameDirector.Instance.LoadScene("play");
    }

    private void StartGameClassicContinue()
    {
        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "start_classic_continue");
        Sway.trackEvent("button_click", param);


        GameDirector.Instance.asset.StartContinue();
        GameDirector.Instance.LoadScene("play");
    }

    /// <summary>
    /// 99 balls mode has no map: it resets the start state and loads its scene directly, logging
    /// the click afterwards.
    /// </summary>
    public void ClickGame99Balls()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        GameDirector.Instance.asset.InitStartCondition();
        GameDirector.Instance.GameMode = "99balls";
        GameDirector.Instance.LoadScene("play99balls");

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "start_99balls");
        Sway.trackEvent("button_click", param);
    }

    /// <summary>
    /// Brick art and challenge open a map dialog and load a scene only when that map closes; both
    /// maps are handled through UIMapBrickArt and its Closed event. If the component is missing, no
    /// handler is attached and closing the map starts nothing.
    /// </summary>
    public void ClickGameBrickArt()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        GameDirector.Instance.GameMode = "brickart";

        GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasBrickArtMap");
        UIMapBrickArt temp = dlg.GetComponent<UIMapBrickArt>();

        if (temp != null)
            temp.Closed += OnBrickArtMapClosedWithStageIndex;

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "start_brickart");
        Sway.trackEvent("button_click", param);
    }

    public void ClickGameChallenge()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        GameDirector.Instance.GameMode = "challenge";

        GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasChallengeMap");
        UIMapBrickArt temp = dlg.GetComponent<UIMapBrickArt>();

        if (temp != null)
            temp.Closed += OnChallengeMapClosedWithStageIndex;

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "start_challenge");
        Sway.trackEvent("button_click", param);
    }

    /// <summary>
    /// Direct entry points that skip map selection and the click sound, storing -1 in StartStage
    /// instead of a chosen stage.
    /// </summary>
    public void ClickGameDirectStage()
    {
        GameDirector.Instance.asset.StartStage = -1;
        GameDirector.Instance.GameMode = "stage";
        GameDirector.Instance.LoadScene("playstage");
    }

    public void ClickGameDirectPVP()
    {
        GameDirector.Instance.asset.StartStage = -1;
        GameDirector.Instance.GameMode = "pvp";
        GameDirector.Instance.LoadScene("playpvp");
    }


    /// <summary>
    /// Stage mode: the map's Closed event carries the selected index, handled in
    /// OnStageMapClosedWithStageIndex.
    /// </summary>
    public void ClickGameStage()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        GameDirector.Instance.GameMode = "stage";

        GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasStageMap");
        UIMapStage temp = dlg.GetComponent<UIMapStage>();

        if (temp != null)
            temp.Closed += OnStageMapClosedWithStageIndex;

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "start_stage");
        Sway.trackEvent("button_click", param);
    }

    /// <summary>
    /// Each map-closed handler detaches itself, then copies the chosen stage into StartStage and
    /// loads its mode's scene. The args are expected to be MapBrickArtEventArgs; any other type
    /// makes args null and the first use of it throws.
    /// </summary>
    void OnBrickArtMapClosedWithStageIndex(System.Object sender, System.EventArgs e)
    {
        UIMapBrickArt map = sender as UIMapBrickArt;

        if (map != null)
            map.Closed -= OnBrickArtMapClosedWithStageIndex;

        UIMapBrickArt.MapBrickArtEventArgs args = e as UIMapBrickArt.MapBrickArtEventArgs;

        GameDirector.Instance.asset.StartStage = args.SelectedStageIndex;
        GameDirector.Instance.GameMode = "brickart";
        GameDirector.Instance.LoadScene("playbrickart");

    }

    void OnChallengeMapClosedWithStageIndex(System.Object sender, System.EventArgs e)
    {
        UIMapBrickArt map = sender as UIMapBrickArt;

        if (map != null)
            map.Closed -= OnChallengeMapClosedWithStageIndex;

        UIMapBrickArt.MapBrickArtEventArgs args = e as UIMapBrickArt.MapBrickArtEventArgs;

        GameDirector.Instance.asset.StartStage = args.SelectedStageIndex;
        GameDirector.Instance.GameMode = "challenge";
        GameDirector.Instance.LoadScene("playchallenge");

    }

    void OnStageMapClosedWithStageIndex(System.Object sender, System.EventArgs e)
    {
        UIMapStage map = sender as UIMapStage;

        if (map != null)
            map.Closed -= OnStageMapClosedWithStageIndex;

        UIMapStage.MapStageEventArgs args = e as UIMapStage.MapStageEventArgs;

        // The stage map index is zero-based while StartStage is one higher: index 0 stores 1,
        // index 9 stores 10. The brick art and challenge handlers store their index unchanged.
        GameDirector.Instance.asset.StartStage = args.SelectedStageIndex + 1;
        GameDirector.Instance.GameMode = "stage";
        GameDirector.Instance.LoadScene("playstage");
    }

    /// <summary>
    /// PvP shows a loading view first unless something is already loading; that view's callback
    /// calls MultiPlayerGame.CleanUp. The scene loads at once when signed in, or from
    /// OnAuthenticated after sign-in.
    /// </summary>
    public void ClickGamePVP()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        GameDirector.Instance.GameMode = "pvp";

        if (GameDirector.Instance.IsLoadingSomething() == false)
            GameDirector.Instance.CreateLoadingInstance(false, 40f, (System.Object sender, System.EventArgs e) => { RaldaNo.MPGame.MultiPlayerGame.CleanUp(null); }, true, RaldaNo.Lang.MText.GetStr("multiplay_popup_processing"));

        if (RaldaNo.Auth.Auth.IsAuthenticated() == true)
        {
            CreatePVPGame();
        }
        else
        {
            RaldaNo.Auth.Auth.Authenticate(OnAuthenticated);
        }

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "start_pvp");
        Sway.trackEvent("button_click", param);
    }

    /// <summary>
    /// Sign-in result for PvP: success loads the PvP scene, failure shows a toast and removes the
    /// loading view created in ClickGamePVP.
    /// </summary>
    public void OnAuthenticated(bool isSuccess)
    {
        RaldaNo.Util.Log.d("OnAuthenticated isSuccess:" + isSuccess);

        if (isSuccess == true)
        {
            CreatePVPGame();
        }
        else
        {
            RaldaNo.Util.Toast.Show ("Failed to Login Google.");
            if( GameDirector.Instance.IsLoadingSomething() == true )
                GameDirector.Instance.DestroyLoadingInstance ();
        }
    }

    void CreatePVPGame()
    {
        GameDirector.Instance.LoadScene("playpvp");
    }

    /// <summary>
    /// With fewer coins than the skip cost it opens the shop instead. Example: 300 coins and a cost
    /// of 500 opens the shop; 800 coins calls ConsumeCoinForSkip, and the classic scene loads only
    /// if that call returns true.
    /// </summary>
    public void ClickGameSkip()
    {
        GameDirector.Instance.PlaySoundButtonClick();

        if (GameDirector.Instance.asset.CoinRemained < GameDirector.Instance.asset.GetSkipCoin()) {
            GoToShop ();
        } else {//충분한 코인
			if (GameDirector.Instance.asset.ConsumeCoinForSkip()){
				GameDirector.Instance.GameMode = "classic";
				GameDirector.Instance.LoadScene("play");

				var param = EventLog.GetDefaultParam();
				param.Add("button_name", "start_classic_jump");
				Sway.trackEvent("button_click", param);
			}
        }
    }

    /// <summary>
    /// Rank always goes through Authenticate, even when already signed in, and shows the
    /// leaderboard only on success; the click is logged immediately, not after sign-in.
    /// </summary>
    public void ClickRank()
    {
        GameDirector.Instance.PlaySoundButtonClick();

        RaldaNo.Auth.Auth.Authenticate((bool bSuccess) =>
        {
            if (bSuccess == true)
            {
                RaldaNo.Auth.Auth.ShowLeaderboardUI();
            }
        });

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "ranking");
        Sway.trackEvent("button_click", param);
    }

    public void ClickAchievements()
    {
        GameDirector.Instance.PlaySoundButtonClick();

        RaldaNo.Auth.Auth.Authenticate((bool isSuccess) =>
        {
            if (isSuccess == false)
                return;

            RaldaNo.Auth.Auth.ShowAchievementsUI();
        });

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "achievement");
        Sway.trackEvent("button_click", param);
    }

    /// <summary>
    /// Shows or hides the new badge image and text on the ball button; nothing changes until asset
    /// data has loaded.
    /// </summary>
    public void CheckNewBallGet()
    {
        if (GameDirector.Instance.asset.isLoaded)
        {
            bool newballs = BallsManager.Instance.CheckNewballs();
            _ButtonBalls.Find("ImageNew").gameObject.SetActive(newballs);
            _ButtonBalls.Find("TextNew").gameObject.SetActive(newballs);
        }
    }

    /// <summary>
    /// Gift flow: a reward video plays first and its completion callback opens the roulette through
    /// TryRollette.
    /// </summary>
    public void ClickGift()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        AdsManager.Instance.ShowRewardVideo(AdsPosition.REWARD_MAIN_COIN_GIFT, "main",
            delegate
            {
                TryRollette();
            });
    }

    /// <summary>
    /// A gift can be claimed only when the asset reports it ready and no dialog is open.
    /// </summary>
    bool IsGiftAvailable()
    {
        return GameDirector.Instance.asset.IsReadyToGetGift() && GameDirector.Instance.dialogs.IsDlgShowing() == false;
    }

    /// <summary>
    /// Ready: the timer text is cleared and the gift icon and count shown. Not ready: remaining
    /// seconds are shown as mm:ss, e.g. 125 seconds gives 02:05, and the icon and count are hidden.
    /// </summary>
    void CheckGiftAvailable()
    {
        if (_ButtonGift != null)
            _ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();

        if (GameDirector.Instance.asset.IsReadyToGetGift())
        {
            GameDirector.UpdateUIText(_TextGiftTimeRemain, string.Empty);
            _ButtonGift.Find("ImageBtnGift").gameObject.SetActive(true);
            _ButtonGift.Find("TextNumBtnGift").gameObject.SetActive(true);
        }
        else
        {
            int remainTime = GameDirector.Instance.asset.GetGiftRemainTotalSeconds();
            System.TimeSpan t = new System.TimeSpan(0, 0, remainTime);
            GameDirector.UpdateUIText(_TextGiftTimeRemain, string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds));
            _ButtonGift.Find("ImageBtnGift").gameObject.SetActive(false);
            _ButtonGift.Find("TextNumBtnGift").gameObject.SetActive(false);
        }

        _ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();

    }

    /// <summary>
    /// Enables the Google, achievement and rank buttons exactly when the network is reachable; each
    /// one is skipped if its transform was not found.
    /// </summary>
    void CheckGoogleAvailable()
    {
        if (_ButtonGoogle != null)
        {
            if (CheckInternet() == false)
                _ButtonGoogle.GetComponent<Button>().interactable = false;
            else
                _ButtonGoogle.GetComponent<Button>().interactable = true;
        }

        if (_ButtonAchivement != null)
        {
            if (CheckInternet() == false)
                _ButtonAchivement.GetComponent<Button>().interactable = false;
            else
                _ButtonAchivement.GetComponent<Button>().interactable = true;
        }

        if (_ButtonRank != null)
        {
            if (CheckInternet() == false)
                _ButtonRank.GetComponent<Button>().interactable = false;
            else
                _ButtonRank.GetComponent<Button>().interactable = true;
        }
    }

    bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Opens the roulette for the main gift with runFrom and rouletteKind both main; AutoClosed
    /// leads to OnRouletteAutoClosed, which credits the coins.
    /// </summary>
    void TryRollette()
    {
        GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog");
        UIGameRoulette roulette = dlg.GetComponent<UIGameRoulette>();
        roulette.runFrom = "main";
        roulette.AutoClosed += OnRouletteAutoClosed;
        roulette.SetRouletteStartAvailable(false);
        roulette.rouletteKind = "main";
    }


    /// <summary>
    /// The args are cast directly, so anything other than Roulette.RouletteEventArgs throws
    /// InvalidCastException. Coins go through EarnGiftCoins, unlike the ad roulette, which uses
    /// EarnVideoAdsCoin.
    /// </summary>
    void OnRouletteAutoClosed(System.Object sender, System.EventArgs e)
    {

        Roulette.RouletteEventArgs args = (Roulette.RouletteEventArgs)e;

        int coins = args.coins;
        string runFrom = args.runFrom;
        GameDirector.Instance.asset.EarnGiftCoins (coins, runFrom);
    }

    /// <summary>
    /// Looks the button up by its scene path rather than _ButtonBalls; the callbacks that call this
    /// are registered in Awake, before Start fills that field.
    /// </summary>
    private void setBallButtonIcon()
    {
        Transform button_balls = GameObject.Find("ui_main/ButtonBalls").transform;
        button_balls.Find("Image").GetComponent<Image>().sprite = BallsManager.Instance.GetSelectedBallInfo().image;
    }

    /// <summary>
    /// Buys the no-ads product through a temporary GameObject carrying ShopData, placed at (1000,
    /// 1000). The purchase callback hides the button on success and destroys the temporary object
    /// whether or not the purchase succeeded.
    /// </summary>
    public void ClickNoAds()
    {
        Debug.Log("click stop ads");

        GameDirector.Instance.PlaySoundButtonClick();

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "noads");
        Sway.trackEvent("button_click", param);
        GameObject InstantShop = new GameObject();
        InstantShop.name = "InstantShop";
        InstantShop.transform.position = new Vector2(1000f, 1000f);
        ShopData shopData = InstantShop.AddComponent<ShopData>();
        shopData.BuyDirectById("ads_199", delegate(bool result) {
            if (result) {
                _ButtonNoAds.gameObject.SetActive(false);
            }
            DestroyObject(InstantShop);
        });

    }

    /// <summary>
    /// Pressed look for the ball button: the icon gets a dark tint, and ExitBalls and ClickBalls
    /// restore white.
    /// </summary>
    public void PressBalls()
    {
        _ButtonBalls.Find("Image").GetComponent<Image>().color = new Color32(0x56, 0x48, 0x48, 0xff);
    }

    public void ExitBalls()
    {
        _ButtonBalls.Find("Image").GetComponent<Image>().color = Color.white;
    }

    public void ClickBalls()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasBallsDialog");
        _ButtonBalls.Find("Image").GetComponent<Image>().color = Color.white;
        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "change_ball");
        Sway.trackEvent("button_click", param);
    }

    public void ClickShop()
    {
        GameDirector.Instance.PlaySoundButtonClick();

        GoToShop();

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "shop_main");
        Sway.trackEvent("button_click", param);
    }

    void GoToShop()
    {
        GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog");
    }

    /// <summary>
    /// The SNS/star button has two modes chosen by ButtonType. In STAR mode it opens the review
    /// dialog tagged main; otherwise it opens the social page, using the app link when
    /// NativePlugins reports the share service available and the web link otherwise.
    /// </summary>
    public void ClickSnsStar()
    {
        GameDirector.Instance.PlaySoundButtonClick();

        if (_ButtonSnsStar.GetComponent<UIButtonSnsStar>().ButtonType == _ButtonSnsStar.GetComponent<UIButtonSnsStar>().STAR)
        {
            var param = EventLog.GetDefaultParam();
            param.Add("button_name", "review_main");
            Sway.trackEvent("button_click", param);


            GameDirector.Instance.asset.EventLogReviewStarFromIn = "main";
            GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasStarDialog");
        }
        else
        {
            var param = EventLog.GetDefaultParam();
            param.Add("button_name", "facebook_main");
            Sway.trackEvent("button_click", param);

            if (NativePlugins.Instance.IsFBShareServiceAvailable())
                Application.OpenURL("fb://page/000000000000000");
            else
                Application.OpenURL("https://www.facebook.com/ExamplePage-000000000000000/?fref=ts");


            // The first visit from here marks the social reward as taken, makes the button
            // re-check its state and defers the reward to the next resume; later visits only open
            // the page.
            if (GameDirector.Instance.asset.isGetRewardFacebook == false)
            {
                GameDirector.Instance.asset.EventLogRewardFacebookFromIn = "main";
                GameDirector.Instance.asset.isGetRewardFacebook = true;
                UIButtonSnsStar snsStarButton = transform.Find("ButtonSnsStar").GetComponent<UIButtonSnsStar>();
                snsStarButton.CheckButtonState();
                GameDirector.Instance.LetFBRewardShowOnNextResume();
            }
        }
    }

    public void ClickSharing()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        NativePlugins.Instance.SharingTextToSocialNetwork();
    }

    public void ClickCredit()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasCreditDialog");

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "credit");
        Sway.trackEvent("button_click", param);
    }

    /// <summary>
    /// Same roulette dialog as TryRollette but tagged main_bottom, and its AutoClosed handler
    /// credits coins through EarnVideoAdsCoin instead of EarnGiftCoins.
    /// </summary>
    void TryRolletteAd()
    {
        GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog");
        UIGameRoulette roulette = dlg.GetComponent<UIGameRoulette>();
        roulette.runFrom = "main_bottom";
        roulette.AutoClosed += OnRouletteAdAutoClosed;
        roulette.SetRouletteStartAvailable(false);
        roulette.rouletteKind = "main_bottom";
    }
    /// <summary>
    /// Bottom ad button: logs the click, then plays a reward video whose completion callback opens
    /// the main_bottom roulette.
    /// </summary>
    public void ClickAd()
    {
        GameDirector.Instance.PlaySoundButtonClick();

        var param = EventLog.GetDefaultParam();
        param.Add("button_name", "main_ad");
        Sway.trackEvent("button_click", param);

        AdsManager.Instance.ShowRewardVideo(AdsPosition.REWARD_MAIN_COIN_BOTTOM_ROULETTE, "main_bottom",
            delegate
            {
                TryRolletteAd();
            });
    }

    /// <summary>
    /// Credits the roulette result; like OnRouletteAutoClosed it casts the args directly, so a
    /// different args type throws.
    /// </summary>
    void OnRouletteAdAutoClosed(System.Object sender, System.EventArgs e)
    {
        Roulette.RouletteEventArgs args = (Roulette.RouletteEventArgs)e;

        int coins = args.coins;
        string runFrom = args.runFrom;

        GameDirector.Instance.asset.EarnVideoAdsCoin(coins, runFrom);
    }

}

/*
 * Drives the end-of-game popup, which shows the stage reached, a banner ad and a ranking panel. It
 * offers reward-video and ball roulettes, a shop path and a return to the main scene. The ranking
 * panel switches between signed-out, loading and loaded states; it may start a score report and
 * fills in rank, gap and best score when RankingLoaded arrives. A listener on dialog state
 * changes, attached one second after Start, resumes the game and toggles the banner depending on
 * whether this popup is topmost. OnClickMain ends the game for the current mode and loads the main
 * scene, after an interstitial when one is due.
 */
using RaldaNo.Lang;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RaldaNo.Auth;
using GooglePlayGames.BasicApi;

public class UIPopupEnd : MonoBehaviour
{
    private Transform _TextCoinNeedSkip;
    private Transform _TextStageToSkip;
    private Transform _ImageLockSkip;
    private Transform _ButtonSkipStart;
    private Transform _ButtonAds;
    private Transform _ButtonRoulette;
    public Button BtnGetBall;
    public Button BtnGetCoin;
    public Button BtnMain;
    public GameObject RankingAuth;
    public GameObject RankingNoAuth;
    public GameObject RankingLoading;

    void Awake()
    {
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        _ButtonSkipStart = transform.Find("ButtonSkipStart");
        _TextCoinNeedSkip = transform.Find("TextCoinNeedSkip");
        _TextStageToSkip = transform.Find("TextStageToSkip");
        _ImageLockSkip = transform.Find("ImageLockSkip");
        _ButtonAds = transform.Find("ButtonAds");
        _ButtonRoulette = transform.Find("ButtonRoulette");

        // The banner is hidden again in OnClickMain and toggled by OnDlgStateChanged.
        AdsManager.Instance.Show(AdsPosition.BANNER_DIALOG_GAMEEND);
    }

    void Start()
    {
        // Any exception while localizing is swallowed; labels already set keep their text and the
        // rest keep their scene text.
        try
        {
            Text tTitle = transform.Find("TextTitle").GetComponent<Text>();
            Text tRanking = transform.Find("RankingPanel/TextRankTitle").GetComponent<Text>();
            Text tBest = transform.Find("RankingPanel/RankAuth/TextBest").GetComponent<Text>();
            Text tGetballs = transform.Find("ButtonBalls/Text").GetComponent<Text>();

            tTitle.text = MText.GetStr("mode_common_stage");
            tRanking.text = MText.GetStr("mode_classic_end_ranking");
            tBest.text = MText.GetStr("mode_classic_end_best");
            tGetballs.text = MText.GetStr("mode_classic_end_getball");

            // Korean and Japanese shrink the title, ranking and best labels to 80 percent,
            // truncated (50 becomes 40); Japanese also shrinks the get-balls label to 70 percent.
            if (MText.GetLangCode() == "kr")
            {
                tTitle.fontSize = (int)(0.8f*tTitle.fontSize);
                tRanking.fontSize = (int)(0.8f*tRanking.fontSize);
                tBest.fontSize = (int)(0.8f*tBest.fontSize);
            }else if(MText.GetLangCode() == "jp")
            {
                tTitle.fontSize = (int)(0.8f*tTitle.fontSize);
                tRanking.fontSize = (int)(0.8f*tRanking.fontSize);
                tBest.fontSize = (int)(0.8f*tBest.fontSize);
                tGetballs.fontSize = (int)(0.7f*tGetballs.fontSize);
            }
        }catch(Exception)
        {
            
        }

        // update stage
        if(GameDirector.Instance.GameMode == "classic")
        {
            // Classic reads the counter from stage, stage mode from stagestage; any other mode
            // leaves TextStage as placed in the scene.
            transform.Find("TextStage").GetComponent<Text>().text = GameDirector.Instance.stage.stage.ToString();
        }else if(GameDirector.Instance.GameMode == "stage")
        {
            transform.Find("TextStage").GetComponent<Text>().text = GameDirector.Instance.stagestage.stage.ToString();
        }

        StartCoroutine(EventRegist());

        UpdateRankUI();
    }

    /// <summary>
    /// Signed-out players get the sign-in panel. When ranking results are already loaded they show
    /// at once. Otherwise the loading panel shows until RankingLoaded fires, and if no load is
    /// running this call starts one with ReportScoreAndGetRecord.
    /// </summary>
    private void UpdateRankUI()
    {
        if (Auth.IsAuthenticated() == true)
        {
            RankingNoAuth.SetActive(false);

            if (GameDirector.Instance.stage.ranking.isLoaded)
            {
                RankingAuth.SetActive(true);
                RankingLoading.SetActive(false);
                UpdateRankAuth();
            }
            else if(GameDirector.Instance.stage.ranking.isLoading)
            {
                RankingLoading.SetActive(true);
                // The handler is removed when it runs and when this dialog is destroyed.
                GameDirector.Instance.stage.ranking.RankingLoaded -= OnRankingLoaded;
                GameDirector.Instance.stage.ranking.RankingLoaded += OnRankingLoaded;
            }
            else
            {
                RankingLoading.SetActive(true);
                // Removing first keeps at most one subscription if UpdateRankUI runs again, as it
                // does after sign-in in OnClickRankNoAuth; removing a handler that isn't attached
                // does nothing.
                GameDirector.Instance.stage.ranking.RankingLoaded -= OnRankingLoaded;
                GameDirector.Instance.stage.ranking.RankingLoaded += OnRankingLoaded;
                // Subscribed before the request starts, so a result raised during the call still
                // reaches OnRankingLoaded.
                GameDirector.Instance.stage.ranking.ReportScoreAndGetRecord();
            }
                
        }
        else
        {
            RankingAuth.SetActive(false);
            RankingNoAuth.SetActive(true);
            RankingLoading.SetActive(false);
        }
    }

    private void OnRankingLoaded(object sender, EventArgs e)
    {
        // Detaches itself so each subscription handles exactly one load.
        GameDirector.Instance.stage.ranking.RankingLoaded -= OnRankingLoaded;
        RankingAuth.SetActive(true);
        RankingLoading.SetActive(false);
        UpdateRankAuth();
    }

    private void UpdateRankAuth()
    {
        // On the Windows editor and player and the macOS editor, the panel keeps its scene
        // contents and no rank is saved.
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            return;
        }
        
        GameStage.RankingStats stats = GameDirector.Instance.stage.ranking;
        if (stats == null)
        {
            return;
        }

        Text txtMyRank = RankingAuth.transform.Find("TextMyRanking").GetComponent<Text>();
        GameObject uiRankingGap = RankingAuth.transform.Find("RankingGap").gameObject;
        Text txtRankingGap = RankingAuth.transform.Find("RankingGap/TextRankPost").GetComponent<Text>();
        Image imgGap = RankingAuth.transform.Find("RankingGap/ImageGap").GetComponent<Image>();
        Text txtBestScore = RankingAuth.transform.Find("TextBestScore").GetComponent<Text>();
        // Without a recorded score, the rank text reads NO DATA, the gap indicator is hidden, and
        // the text moves 250 units right and is centred.
        if (stats.isRecorded == false)
        {
            txtMyRank.text = "NO DATA";
            uiRankingGap.SetActive(false);
            txtMyRank.transform.localPosition += new Vector3(250, 0, 0);
            txtMyRank.alignment = TextAnchor.MiddleCenter;
            return;
        }

        // diff comes from GetRankGapPrevWeeklyClassic for the current rank, and the label shows
        // only its size. A diff of -3 prints 3) with a red indicator turned 180 degrees, +3 prints
        // 3) in green, and 0 hides the indicator and centres the rank as in the NO DATA case.
        int diff = GameDirector.Instance.asset.GetRankGapPrevWeeklyClassic(stats.ranking);

        txtMyRank.text = stats.ranking.ToString();
        txtRankingGap.text = Mathf.Abs(diff).ToString() + ")";
        txtBestScore.text = stats.bestScore.ToString();
        uiRankingGap.SetActive(true);
        if (diff == 0)
        {
            uiRankingGap.SetActive(false);
            txtMyRank.transform.localPosition += new Vector3(250, 0, 0);
            txtMyRank.alignment = TextAnchor.MiddleCenter;
        }
        else if (diff > 0)
        {
            imgGap.color = Color.green;
        }
        else
        {
            imgGap.color = Color.red;
            imgGap.transform.Rotate(0, 0, 180);
        }

        // Reached only when a recorded rank was displayed; the early returns above skip saving.
        GameDirector.Instance.asset.SaveRankClassic(stats.ranking);
    }

    public void OnClickRankAuth()
    {
        // The leaderboard opens whatever the success flag reports.
        Auth.Authenticate((bool success)=>{
            Auth.ShowLeaderboardUI("YOUR_LEADERBOARD_ID", LeaderboardTimeSpan.Weekly, null);
        });
    }

    public void OnClickRankNoAuth()
    {
        // Signs in, reports CurrentStage as the score, then refreshes this panel and opens the
        // weekly leaderboard; both callbacks ignore their success flags.
        Auth.Authenticate((bool success) => {
            Auth.ReportScore(GameDirector.Instance.asset.CurrentStage,
                "YOUR_LEADERBOARD_ID", (bool success2) =>
                {
                    UpdateRankUI();
                    Auth.ShowLeaderboardUI("YOUR_LEADERBOARD_ID", LeaderboardTimeSpan.Weekly, null);
                });
        });
    }

    IEnumerator EventRegist()
    {
        // Because of this delay, dialog changes in the popup's first second never reach
        // OnDlgStateChanged.
        yield return new WaitForSeconds(1f);
        GameDirector.Instance.dialogs.DlgStateChanged
            += new EventHandler(OnDlgStateChanged);
    }

    void OnDlgStateChanged(object sender, EventArgs e)
    {
        // Resume runs on every dialog state change, whichever dialog changed.
        GameDirector.Instance.Resume();

        if (GameDirector.Instance.dialogs.IsTopDialog(name))
        {
            AdsManager.Instance.Show(AdsPosition.BANNER_DIALOG_GAMEEND);
        }
        else
        {
            AdsManager.Instance.Hide(AdsPosition.BANNER_DIALOG_GAMEEND);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
        && GameDirector.Instance.dialogs.IsTopDialog(gameObject.name)
        && !GameDirector.Instance.IsLoadingSomething())
        {
            OnClickClose();
        }
    }
    void OnDestroy()
    {
        // (object): the stage may be destroyed first when the scene unloads, and its ranking
        // still holds the handler then.
        if (GameDirector.Instance != null && (object)GameDirector.Instance.stage != null
            && GameDirector.Instance.stage.ranking != null)
        {
            GameDirector.Instance.stage.ranking.RankingLoaded -= OnRankingLoaded;
        }
        if (GameDirector.Instance == null || GameDirector.Instance.dialogs == null)
        {
            return;
        }
        // If the popup is destroyed before the coroutine subscribed, this removal does nothing.
        GameDirector.Instance.dialogs.DlgStateChanged
            -= new EventHandler(OnDlgStateChanged);
    }

    private void Close()
    {
        OnClickMain();
    }

    private void CloseAndStart()
    {
        GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);
        OnClosed(EventArgs.Empty);
    }

    /// <summary>
    /// Close routes to OnClickMain, which already disables the ball, coin and main buttons; the two
    /// lines after it repeat that for ball and coin.
    /// </summary>
    public void OnClickClose()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        Close();
        BtnGetBall.interactable = false;
        BtnGetCoin.interactable = false;
    }

    public void OnClickButtonAds()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        AdsManager.Instance.ShowRewardVideo(
            AdsPosition.REWARD_DIALOG_COIN_GAMEEND,
            "gameover",
            GetReward);
    }

    private void GetReward()
    {
        // Disabling the ad button before opening the roulette limits this popup to one reward
        // video.
        _ButtonAds.GetComponent<Button>().interactable = false;
        TryRollette();
    }

    private void TryRollette()
    {
        var dialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog");
        var rouletteDialog = dialog.GetComponent<UIGameRoulette>();
        rouletteDialog.runFrom = "gameover";
        rouletteDialog.AutoClosed += new EventHandler(OnRouletteAutoClosed);
        rouletteDialog.SetRouletteStartAvailable(false);
        rouletteDialog.rouletteKind = "game_over";
    }

    private void TryRolletteBall()
    {
        var dialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteBallDialog");
        var rouletteDialog = dialog.GetComponent<UIGameRouletteBall>();
        // The ball roulette may start at once, and nothing here listens for its closing.
        rouletteDialog.SetRouletteStartAvailable(true);
        rouletteDialog.rouletteKind = "ball";
    }

    /// <summary>
    /// Unlike the shop's handler, this one only credits the payout; it never closes the popup.
    /// </summary>
    private void OnRouletteAutoClosed(object sender, EventArgs e)
    {
        Roulette.RouletteEventArgs args = (Roulette.RouletteEventArgs)e;
        var coin = args.coins;
        var runFrom = args.runFrom;
        GameDirector.Instance.asset.EarnVideoAdsCoin(coin, runFrom);
    }

    public void OnClickButtonGetBallsRoulette()
    {
        GameDirector.Instance.PlaySoundButtonClick();

        Dictionary<string, string> _param = EventLog.GetDefaultParam();
        _param.Add("button_name", "get_ball_gameover");
        Sway.trackEvent("button_click", _param);

        TryRolletteBall();
    }

    /// <summary>
    /// The shop closes itself once the coin balance reaches the skip cost. OnShopAutoClosed then
    /// calls ConsumeCoinForSkip, and only a true result hides this popup and raises Closed; a false
    /// result leaves the popup open.
    /// </summary>
    private void GoToShop()
    {
        var dialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog");
        var shop = dialog.GetComponent<UIGameShopDialog>();
        shop.SetAutoClose(GameDirector.Instance.asset.GetSkipCoin());
        shop.AutoClosed += new EventHandler(OnShopAutoClosed);
    }

    private void OnShopAutoClosed(object sender, EventArgs e)
    {
        if (GameDirector.Instance.asset.ConsumeCoinForSkip())
        {
            CloseAndStart();
        }
    }

    public event EventHandler Closed;
    public virtual void OnClosed(EventArgs e)
    {
        if (Closed != null)
            Closed(this, e);
    }

    public void OnClickMain()
    {
        AdsManager.Instance.Hide(AdsPosition.BANNER_DIALOG_GAMEEND);

        // Buttons are disabled before ending the game, so repeat taps during the interstitial or
        // scene load can't trigger another exit.
        BtnGetBall.interactable = false;
        BtnGetCoin.interactable = false;
        BtnMain.interactable = false;

        // Any mode other than classic or stage is ended through stage99balls.
        if (GameDirector.Instance.GameMode == "classic")
        {
            GameDirector.Instance.stage.EndGame("gameover");
        }
        else if (GameDirector.Instance.GameMode == "stage")
        {
            GameDirector.Instance.stagestage.EndGame("gameover");
        }
        else
        {
            GameDirector.Instance.stage99balls.EndGame("gameover");
        }

        // With no interstitial due, the main scene loads at once; otherwise ExitGame loads it as
        // the ad's callback.
        if (GameDirector.Instance.asset.IsReadyToInterstitialAds() == false)
        {
            GameDirector.Instance.LoadScene("main");
            return;
        }

        AdsManager.Instance.ShowInterstitial(
            AdsPosition.INTERSTITIAL_DIALOG_RESULT_CLASSIC,
            "normal_result",
            ExitGame
        );

    }

    private void ExitGame()
    {
        GameDirector.Instance.LoadScene("main");
    }
}

/*
 * Shows a continue popup where the player can keep playing by watching a reward ad or by paying
 * coins. A countdown closes it as a decline when it runs out. Update ticks the countdown once per
 * second and on every mouse-button release, unless an ad or coin button has paused it; the pause
 * ends when this dialog becomes the top dialog again. Close hides the dialog, logs analytics
 * events and raises Closed with an EventArgAutoClosed that says whether the game continues and
 * whether an ad paid for it.
 */
using UnityEngine;
using UnityEngine.UI;
using RaldaNo;
using System;
using System.Collections.Generic;

public class UIPopupRelay : MonoBehaviour {
    /// <summary>
    /// Passed to Closed subscribers through OnClosed as a plain EventArgs; subscribers need to cast
    /// it to read isRelay and isAds.
    /// </summary>
    public class EventArgAutoClosed : EventArgs {
        public bool isRelay = false;
        public bool isAds = false;
    }
    public event EventHandler Closed;
    public int relaycount;
    public int price;
    public Text PriceTag;
    /// <summary>
    /// Seconds shown in TextCountdown. The tick after it reaches 0 closes the popup, so 10 takes 11
    /// ticks.
    /// </summary>
    public int countDown = 10;

    float deltaTime = 0;
    bool bPause = false;

    private void Awake() {
        // Finds the camera by the object name "Main Camera".
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        AdsManager.Instance.Show(AdsPosition.BANNER_DIALOG_GAMECONTINUE);
    }
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name) &&
                GameDirector.Instance.IsLoadingSomething() == false) {
                OnClickClose();
            }
        }

        // A mouse release counts as a tick and resets the per-second accumulator, so tapping runs
        // the countdown faster.
        if (Input.GetMouseButtonUp(0)) {
            deltaTime = 0;
            MinusCountDown();
        } else {
            deltaTime += Time.deltaTime;
            if (deltaTime >= 1) {
                deltaTime = 0;
                MinusCountDown();
            }
        }
    }
    void Start() {

        try {
            Text titleText = this.transform.Find("TextTitle").GetComponent<Text>();
            titleText.text = RaldaNo.Lang.MText.GetStr("mode_classic_end_continue");
        } catch (Exception e) {
        }

        GameDirector.UpdateUIText(this.transform.Find("TextCountdown"), countDown.ToString());

        GameDirector.Instance.dialogs.DlgStateChanged += OnDlgStateChanged;
        SetPrice();
    }

    private void OnDestroy() {
        GameDirector.Instance.dialogs.DlgStateChanged -= OnDlgStateChanged;
    }

    void SetPrice() {
        int DEFAULTPRICE = 600;
        // relaycount is clamped to 0..4, so the price 600 * 2^relaycount runs 600, 1200, 2400,
        // 4800, 9600.
        if (relaycount < 0) {
            relaycount = 0;
        }
        if (relaycount > 4) {
            relaycount = 4;
        }
        price = DEFAULTPRICE * (int)Math.Pow(2, relaycount);
        Shop.Instance.SetCoinShopPrice("continue", price);
        if (PriceTag != null) {
            // "n0" formats the price with no decimals and with the current culture's group
            // separators, for example 9600 as "9,600".
            PriceTag.text = price.ToString("n0");
        }
    }
    public void OnClickClose() {
        GameDirector.Instance.PlaySoundButtonClick();
        Close(false);
    }
    public void OnClickButtonAds() {
        PauseCountDown();
        GameDirector.Instance.PlaySoundButtonClick();
        // With isNoAds the video is skipped and the popup closes as an ad-paid continue.
        if (GameDirector.Instance.asset.isNoAds) {
            Close(true, true);
            return;
        }

        AdsManager.Instance.ShowRewardVideo(AdsPosition.REWARD_DIALOG_GAMECONTINUE, "gamecontinue", delegate () {
            Dictionary<string, string> param = EventLog.GetDefaultParam();
            param.Add("ad_info", "gamecontinue");
            Sway.trackEvent("reward_ad", param);
            Close(true, true);
        }, true);
    }
    public void OnClickButtonCoin() {
        PauseCountDown();
        GameDirector.Instance.PlaySoundButtonClick();
        // When ConsumeCoin fails, the shop opens and the countdown stays paused until
        // OnDlgStateChanged sees this dialog on top again.
        if (!GameDirector.Instance.asset.ConsumeCoin("continue", 0)) {
            GameObject shop = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog");
            return;
        }
        Close(true);
    }

    /// <summary>
    /// Opens the shop with an auto-close threshold; when the shop closes itself, the popup closes
    /// as a coin-paid continue.
    /// </summary>
    void GoToShop(int minimumCoinToAutoClose) {
        GameObject shop = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog");
        UIGameShopDialog goGameShop = shop.GetComponent<UIGameShopDialog>();
        goGameShop.SetAutoClose(minimumCoinToAutoClose);
        goGameShop.AutoClosed += OnShopAutoClosed;
    }

    void OnShopAutoClosed(object sender, EventArgs e) {
        Close(true);
    }

    /// <summary>
    /// Becoming the top dialog resumes the countdown even after a button paused it; being covered
    /// only hides the banner.
    /// </summary>
    void OnDlgStateChanged(object sender, EventArgs e) {
        if (GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name)) {
            ResumeCountDown();
            AdsManager.Instance.Show(AdsPosition.BANNER_DIALOG_GAMECONTINUE);
        } else {
            AdsManager.Instance.Hide(AdsPosition.BANNER_DIALOG_GAMECONTINUE);
        }
    }

    void Close(bool bRelay, bool bAds = false) {
        GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);

        if (bRelay) {
            Dictionary<string, string> param = EventLog.GetDefaultParam();

            param.Add("continue_type", bAds ? "ad" : "coin");
            if (!bAds) {
                int cashVal = GameDirector.Instance.asset.GetRelayCoin();
                // Records the coin amount from GetRelayCoin, negated for ch_cash1 and as-is for
                // ch_rs1.
                param.Add("ch_cash1", (-1 * cashVal).ToString());
                param.Add("ch_rs1", cashVal.ToString());
            }

            if (GameDirector.Instance.GameMode == "stage") {
                param.Add("id", GameDirector.Instance.stagestage.stage.ToString());
                param.Add("category", "stage");
            } else {
                param.Add("id", GameDirector.Instance.stage.stage.ToString());
                param.Add("category", "normal");
            }

            Sway.trackTimedEventEnd("stage_continue", param);
        }

        // stage_end gets is_continued on every close, declines included.
        Dictionary<string, string> param2 = new Dictionary<string, string>();
        param2.Add("is_continued", bRelay ? "1" : "0");
        Sway.trackTimedEventAppend("stage_end", param2);

        EventArgAutoClosed e = new EventArgAutoClosed();
        e.isRelay = bRelay;
        e.isAds = bAds;
        this.OnClosed(e);
    }

    public virtual void OnClosed(EventArgs e) {
        EventHandler handler = Closed;

        if (handler != null) {
            handler(this, e);
        }
    }

    bool CountDownRemained() {
        return countDown > 0;
    }

    void PauseCountDown() {
        bPause = true;
    }

    void ResumeCountDown() {
        bPause = false;
    }

    void MinusCountDown() {
        // While paused, neither a second nor a tap changes the count or closes the popup.
        if (bPause) {
            return;
        }

        if (countDown > 0) {
            countDown--;
            GameDirector.UpdateUIText(this.transform.Find("TextCountdown"), countDown.ToString());
        } else {
            Close(false);
        }
    }
}

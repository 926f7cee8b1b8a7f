/*
 * Runs the shop dialog: it listens for purchases reported by the ShopData on the same object and
 * offers a reward video that opens the roulette dialog. It can also close itself once the player's
 * coins reach a threshold. SetAutoClose must be called first to arm that threshold. After each
 * purchase or roulette payout, CheckAutoClose compares CoinRemained with the threshold, hides the
 * dialog and then raises AutoClosed for whoever opened the shop.
 */
using RaldaNo.Lang;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class UIGameShopDialog : MonoBehaviour
{
    private Transform _ButtonAds;

    public Scrollbar VerticalScroll;
	private int minimumCoinToAutoClose;
	private bool isAutoClose;

	/// <summary>
	/// Scroll position that gotoScroll writes to VerticalScroll half a second after Start; nothing
	/// is set if VerticalScroll is unassigned.
	/// </summary>
	public float verticalScrollValue = 1.0f;
    private float accumulativeTime = 1.0f;


    void Start()
    {
        ShopData shopdata = GetComponent<ShopData>();
        if (shopdata != null)
        {
            // Removed again in OnDestroy; a new delegate for the same method compares equal, so
            // that removal matches this subscription.
            shopdata.Succeed += new EventHandler(OnShopPurchaseSucceed);
        }
        StartCoroutine(gotoScroll(verticalScrollValue, 0.5f));
    }
    IEnumerator gotoScroll(float value, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (VerticalScroll != null)
        {
            VerticalScroll.value = value;
        }
    }
    void Update()
    {
        // Escape closes only when this dialog is topmost and nothing is loading, so a back press
        // never closes a dialog lying underneath it.
        if (Input.GetKeyDown(KeyCode.Escape)
        && GameDirector.Instance.dialogs.IsTopDialog(gameObject.name)
        && !GameDirector.Instance.IsLoadingSomething())
        {
            OnClickButtonClose();
        }
    }
    void Awake()
    {
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        _ButtonAds = transform.Find("ButtonAds");
    }
    void OnEnable()
    {
    }
    void OnDestroy()
    {
        ShopData shopdata = GetComponent<ShopData>();
        if (shopdata != null)
        {
            shopdata.Succeed -= new EventHandler(OnShopPurchaseSucceed);
        }
    }

    public void OnClickButtonAds()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        Dictionary<string, string> _param = EventLog.GetDefaultParam();
        _param.Add("button_name", "shop_roulette");
        Sway.trackEvent("button_click", _param);
        // TryRollette runs as the reward callback, so the roulette opens only through the ad flow.
        AdsManager.Instance.ShowRewardVideo(AdsPosition.REWARD_DIALOG_SHOP_BUTTON, "shop", TryRollette);
    }

    public void OnClickButtonClose()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        Close();
    }

	public void SetAutoClose(int minimumCoin)
	{
		minimumCoinToAutoClose = minimumCoin;
		isAutoClose = true;
	}

	/// <summary>
	/// Example: armed with 300 and holding 250 coins, nothing happens; after a purchase lifts the
	/// total to 400, the dialog hides first and AutoClosed fires afterwards. A dialog never armed
	/// by SetAutoClose never closes here.
	/// </summary>
	void CheckAutoClose()
	{
		if (!isAutoClose
		|| GameDirector.Instance.asset.CoinRemained < minimumCoinToAutoClose)
		{
			return;
		}

		Close();
        OnAutoClosed(EventArgs.Empty);
	}

    private void TryRollette()
    {
        var dialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog");
        var rouletteDialog = dialog.GetComponent<UIGameRoulette>();
        rouletteDialog.runFrom = "shop";
        rouletteDialog.AutoClosed += new EventHandler(OnRouletteAutoClosed);
        rouletteDialog.SetRouletteStartAvailable(false);
        rouletteDialog.rouletteKind = "shop";
    }

    public event EventHandler AutoClosed;
    public virtual void OnAutoClosed(EventArgs e)
    {
        if (AutoClosed != null)
            AutoClosed(this, e);
    }

    private void OnRouletteAutoClosed(object sender, EventArgs e)
    {
        // The cast throws InvalidCastException if the roulette raises AutoClosed with any other
        // EventArgs type. Coins are credited before CheckAutoClose so the payout counts toward the
        // threshold.
        Roulette.RouletteEventArgs args = (Roulette.RouletteEventArgs)e;
        var coin = args.coins;
        var runFrom = args.runFrom;
        GameDirector.Instance.asset.EarnVideoAdsCoin(coin, runFrom);
        CheckAutoClose();
    }

    private void OnShopPurchaseSucceed(object sender, EventArgs e)
    {
        CheckAutoClose();
    }

    private void Close()
    {
        GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);
    }

}

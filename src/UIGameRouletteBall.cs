/*
 * Runs a ball gacha roulette that charges coins and awards a ball. Assigning rouletteKind builds
 * the child RouletteBall and shows the coin price as "-" plus the price. It auto-spins only if the
 * start button is already disabled and the player can pay. The start button checks the coin
 * balance and then spins, hiding the tutorial arrow and disabling itself. If the balance falls
 * short, it opens the shop dialog instead. OnRouletteFinish re-enables the controls, then charges
 * for "roulette_ball" and adds the rewarded ball. Closing during a spin runs that finish step with
 * the wheel's current result, so a started spin is still charged and rewarded.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using Spine;
using RaldaNo.Sound;
using System;

// 루 렛

public class UIGameRouletteBall : MonoBehaviour
{
	private RouletteBall roulette;
	private string _rouletteKind;
    /// <summary>
    /// True from the moment a paid spin starts until OnRouletteFinish runs. It tells the close
    /// handler whether a result is still waiting to be applied.
    /// </summary>
    private bool bStart;
    // Use this for initialization
    void Start()
    {
        int sortingOrder = GetComponent<Canvas>().sortingOrder;
        if (roulette != null)
        {
            roulette.gameObject.GetComponent<Canvas>().sortingOrder = sortingOrder;
            SpriteRenderer[] toRenders = roulette.gameObject.GetComponentsInChildren<SpriteRenderer>();
            int add = 0;
            foreach (SpriteRenderer b in toRenders)
            {
                b.sortingOrder = sortingOrder + add;
                add++;
            }
        }
        transform.Find("CanvasLastOrder").GetComponent<Canvas>().sortingOrder = sortingOrder + 5;
        // The tutorial arrow sits between the overlay canvas and the roulette arrow, e.g. base 20
        // gives 25, 26 and 30.
        transform.Find("CanvasLastOrder/ImageTutArrow").GetComponent<SpriteRenderer>().sortingOrder = sortingOrder + 6;
        transform.Find("Roulette_arrow").GetComponent<SpriteRenderer>().sortingOrder = sortingOrder + 10;
    }

    // Update is called once per frame
    void Update()
    {
        bool bExitPopup = false;
        if (Input.GetKeyDown(KeyCode.Escape)
            && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name) == true
            && GameDirector.Instance.IsLoadingSomething() == false)
        {
            bExitPopup = true;
        }
        if (bExitPopup)
        {
            OnClickButtonClose();
        }
    }

    public string rouletteKind
    {
        get { return _rouletteKind; }
        set
        {
            _rouletteKind = value;
            roulette = GetComponentInChildren<RouletteBall>();
            roulette.CreateRoulette(rouletteKind);
            transform.Find("TopBox").Find("TextGold").GetComponent<Text>().text = "-" + Shop.Instance.GetCoinShopPrice("roulette_ball");
			// The spin starts here only when the button is already non-interactable and the coin
			// check for "roulette_ball" passes.
			if (!transform.Find ("CanvasLastOrder").Find ("ButtonStart").GetComponent<Button> ().interactable && GameDirector.Instance.asset.IsConsumeCoinPossible ("roulette_ball")) {
				roulette.RunRoulette();
			}
        }
    }

    void Awake()
    {
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    public void OnClickButtonClose()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        // The dialog is hidden before the pending result is applied. The result is applied only
        // when bStart shows a spin was started.
        ExitRoulette();
		if (bStart) {
			RouletteBall roulette = GetComponentInChildren<RouletteBall>();
			OnRouletteFinish(roulette.GetResultEvent());
		}
    }
    public void OnClickButtonRun()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        RouletteBall roulette = GetComponentInChildren<RouletteBall>();
        if (roulette != null)
        {
            if (GameDirector.Instance.asset.IsConsumeCoinPossible("roulette_ball"))
            {
                // The coin check passes here but no coins are taken yet; the charge happens in
                // ExchangeRewardedBall when the spin finishes.
                bStart = true;
                roulette.RunRoulette();
                transform.Find("CanvasLastOrder/ImageTutArrow").gameObject.SetActive(false);
                transform.Find("CanvasLastOrder/ButtonStart").GetComponent<Button>().interactable = false;
            }
            else
            {
                GameObject go = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);

            }
        }
    }
    private void ExitRoulette()
    {
        GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);
    }
    public void SetRouletteStartAvailable(bool bAvailable)
    {
        transform.Find("CanvasLastOrder").Find("ButtonStart").GetComponent<Button>().interactable = bAvailable;
    }
    public void OnRouletteFinish(System.EventArgs e)
    {
		// The controls are reset before the exchange, so the button and tutorial arrow come back
		// even when the charge fails.
		bStart = false;
        transform.Find("CanvasLastOrder/ImageTutArrow").gameObject.SetActive(true);
        transform.Find("CanvasLastOrder/ButtonStart").GetComponent<Button>().interactable = true;
        ExchangeRewardedBall(e);
    }
    private void ExchangeRewardedBall(System.EventArgs e)
    {
        // The arguments must be a RouletteBall.RouletteEventArgs, because rewardedBallId is read
        // from them.
        RouletteBall.RouletteEventArgs args = e as RouletteBall.RouletteEventArgs;
        // The ball is added and the event logged only when ConsumeCoin returns true.
        if (GameDirector.Instance.asset.ConsumeCoin("roulette_ball", 1))
        {
            GameDirector.Instance.asset.AddBallId(args.rewardedBallId);

            int rs1 = Shop.Instance.GetCoinShopPrice("roulette_ball");
            var dicParam = EventLog.GetDefaultParam();
            dicParam.Add("ch_rs1", rs1.ToString());
            // The log records the price and its negation, e.g. a price of 100 logs ch_rs1 "100"
            // and ch_cash1 "-100".
            dicParam.Add("ch_cash1", (-1 * rs1).ToString());
            dicParam.Add("ball_get", EventLog.GetBallInfo(BallsManager.Instance.GetBallInfoById(args.rewardedBallId)));
            Sway.trackEvent("gacha_ball", dicParam);
        }
    }

    public event EventHandler AutoClosed;

    public virtual void OnAutoClosed(EventArgs e)
    {
        EventHandler handler = AutoClosed;
        if (handler != null)
            handler(this, e);
    }

}

/*
 * Shows the heart refill popup: a live heart count, a countdown to the next automatic refill, and
 * a button that buys five hearts through the billing plugin. Awake requests billing products and
 * maps them onto the single shop item, Start localizes the texts, and Update refreshes the count
 * and timer about once a second. While open, the popup subscribes to the heart system's
 * AutoFillFull event. Either that event or a verified purchase switches the layout to a completed
 * state, whose OK button closes the popup and raises BuyHeart.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

public class UIPopupHeartbox : UIDialogBase
{
	public enum ACTIONS
	{
		ACTION_NONE = 0,
	}

	public Transform _TextTitle;
	public Transform _TextMsg;
	public Transform _TextHeartAmount;
	public Transform _TextTimeRemain;

	public Transform _ButtonBuy;
	public Transform _ImageBtnBg;
	public Transform _ButtonTextPrice;
	public Transform _ButtonTextDesc;
	public Transform _ButtonOk;

    public string Message;

    /// <summary>
    /// Holds exactly one item, added in Awake; Start, the billing callback and OnClickBuy all use
    /// index 0 of this list or of the matching product array.
    /// </summary>
    private List<ShopData.Item> items = new List<ShopData.Item>();
	/// <summary>
	/// Starts at 1 so the first Update with any positive delta already passes the threshold and
	/// fills the texts at once, e.g. 1.0 + 0.016 = 1.016.
	/// </summary>
	private float accumulativeTime = 1.0f;
    private void Awake()
    {
        items.Add(new ShopData.Item("heart_099", "heart", 5, "HEART x 5", string.Empty, "$", 0.99f, 0));
		_ButtonTextPrice = transform.Find("ButtonBuy/TextPrice");

        NativePlugins.Instance.RequestForBillingProducts(
        (BillingProduct[] _regProductsList) => {
            // Slots follow the order of items, and a slot stays null when no registered product
            // has the same identifier. A match also replaces the item's price with the store's
            // localized price.
            BillingProduct[] _products = new BillingProduct[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                foreach (BillingProduct p in _regProductsList)
                {
                    if (items[i].GetId() == p.ProductIdentifier)
                    {
                        _products[i] = p;
                        items[i].UpdateLocalizedPrice(_products[i].LocalizedPrice);
                    }
                }
            }
            NativePlugins.Instance.SetProducts(_products);
            // The callback may arrive after Start has run, so the price label is written again
            // here to show the localized value.
            GameDirector.UpdateUIText(_ButtonTextPrice, items[0].GetLocalizedPrice());
        }
        );

    }

    void Start()
    {
        _TextTitle = this.transform.Find("TextTitle");
		_TextMsg = this.transform.Find("TextMsg");
		_TextHeartAmount = this.transform.Find("ImageHeart/TextAmount");
		_TextTimeRemain = this.transform.Find("TextTimeRemain");


		_ButtonBuy = this.transform.Find("ButtonBuy");
		_ImageBtnBg = this.transform.Find("ImageBtnBg");
		_ButtonTextDesc = this.transform.Find("ButtonBuy/TextDesc");
		_ButtonOk = this.transform.Find("ButtonOk");

		// heart multi-language
		GameDirector.UpdateUIText(_TextTitle, RaldaNo.Lang.MText.GetStr("heart_popup_title"));
		GameDirector.UpdateUIText(_TextMsg, RaldaNo.Lang.MText.GetStr("heart_popup_desc"));        
		GameDirector.UpdateUIText(_ButtonTextDesc, RaldaNo.Lang.MText.GetStr("heart_popup_btn_desc"));

		GameDirector.UpdateUIText(_ButtonTextPrice, items[0].GetLocalizedPrice());
	}

	void Update()
	{
        accumulativeTime += Time.deltaTime;
		// Uses a strict greater-than and resets to zero, so a refresh happens on the first frame
		// after more than a second has accumulated, not on a fixed clock.
		if (accumulativeTime > 1.0f)
		{
			accumulativeTime = 0.0f;
			GetRemainHeart();
		}
	}

    void OnDestroy()
    {
        // Removes the subscription that GetRemainHeart adds, so the heart system keeps no handler
        // pointing at a destroyed popup.
        RaldaNo.Customize.Heart.HeartLive.GetInstance().AutoFillFull -= onAutoFillFull;
    }
    
    // 현재 시간 체크 
    private void GetRemainHeart()
    {
        // 제3자로 live amount가 full 되는 상황에서의 대비
        RaldaNo.Customize.Heart.HeartLive.GetInstance().AutoFillFull -= onAutoFillFull;
        // Removing before adding keeps at most one subscription of this handler, even though this
        // method runs every second.
        RaldaNo.Customize.Heart.HeartLive.GetInstance().AutoFillFull += onAutoFillFull;
        // ~
        int iLiveRemain = RaldaNo.Customize.Heart.HeartLive.GetInstance().GetRemain();

        // full상태면 timer동작 안함, full 전이면 timer 업데이트
        if (iLiveRemain < 5)
        {
            // Auto fill - remain second time
            int iSecLeftTimer = RaldaNo.Customize.Heart.HeartLive.GetInstance().UpdateAutoFill();
            // Only minutes and seconds are shown, so 125 seconds becomes 02:05 and any whole hours
            // are dropped.
            TimeSpan t = new TimeSpan(0, 0, iSecLeftTimer);
            GameDirector.UpdateUIText(_TextTimeRemain, string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds));
        }

        // Remain heart 
        GameDirector.UpdateUIText(_TextHeartAmount, iLiveRemain.ToString());
    }


    // auto time fill 후 heart full 상태 이벤트 처리
    void onAutoFillFull(object sender, EventArgs e)
    {
        // changeUiToComplete calls GetRemainHeart, which subscribes again, so the removal below
        // must come after it to leave the handler detached.
        changeUiToComplete();
        
        // 메모리에 계속 잡혀있지 않도록 검증 후 remove 
        RaldaNo.Customize.Heart.HeartLive.GetInstance().AutoFillFull -= onAutoFillFull;
    }

	public override void OnClickClose()
	{
		this.Close(new EventArgsClosedMsgbox(ACTIONS.ACTION_NONE));
	}

	// heart post for iap
	public void OnClickBuy()
	{
		GameDirector.Instance.PlaySoundButtonClick();

		BillingProduct[] _products = NativePlugins.Instance.GetProducts();
		Debug.Log("Item, IsProductPurchased : " + NativePlugins.Instance.IsProductPurchased(_products [0])
		+ ", name : " + _products [0].Name + ", ProductIdentifier : "
		+ _products [0].ProductIdentifier);
        
        NativePlugins.Instance.BuyProduct(_products [0], (BillingTransaction _transaction) => {
            // pause out first
            if (GameDirector.Instance.dialogs.IsTopDialog("CanvasPauseDialog"))
            {
                GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
                GameDirector.Instance.SetPause(false);
            }

			Debug.Log("@@ VerificationState : " + _transaction.VerificationState.ToString());
			Debug.Log("@@ TransactionState : " + _transaction.TransactionState.ToString());
			Debug.Log("@@ ProductIdentifier : " + _transaction.ProductIdentifier);
			Debug.Log("@@ TransactionIdentifier : " + _transaction.TransactionIdentifier);
			Debug.Log("@@ TransactionDateLocal : " + _transaction.TransactionDateLocal.ToString());

			// States are compared as strings against the plugin's PURCHASED and SUCCESS constants;
			// any other state ends the callback with no grant and only the debug lines logged.
			if (_transaction.TransactionState.ToString() == NativePlugins.Instance.PURCHASED)
			{
				if (_transaction.VerificationState.ToString() == NativePlugins.Instance.SUCCESS)
				{
					ShopData.Item item = null;

					// The identifier must be at least three characters long and start with GPA in
					// any letter case. Otherwise a toast is shown, a fraud_iap event is logged
					// with the identifier, product and price, and no hearts are granted.
					string _idTransaction = _transaction.TransactionIdentifier.ToString();

					// GPA 값으로 시작하지 않은 영수증은 통과시키지 않는다.
					if (_idTransaction.Length < 3 || _idTransaction.Substring(0, 3).ToUpper() != "GPA")
					{
						NativePlugins.Instance.ShowShortDurationToast("Invalid Receipt...");

						// [fraud log] 
						Dictionary<string, string> m_log = EventLog.GetDefaultParam();
						m_log.Add("trans_id", _transaction.TransactionIdentifier.ToString());
						m_log.Add("product", _transaction.ProductIdentifier.ToString());
						m_log.Add("price", ShopData.GetPriceInProduct(_transaction.ProductIdentifier, items).ToString());

						// fraud_received
						Sway.trackEvent("fraud_iap", m_log);
					}
					else
					{
						// ShopData.GetItem looks up the transaction's product in items; a null
						// result skips both granting and logging.
						item = ShopData.GetItem(_transaction.ProductIdentifier.ToString(), items);

						if (item != null)
						{
							// 확인용 코드~
							Debug.Log(item.GetName());
							Debug.Log(item.GetPrice());
							Debug.Log(item.GetLocalizedPrice());

                            // Grants five hearts before the layout switch, so the GetRemainHeart
                            // call inside changeUiToComplete shows the new count.
                            RaldaNo.Customize.Heart.HeartLive.GetInstance().Fill(5);

							changeUiToComplete();

							// event 관련
							string _typeData = item.GetName();

							int _amount = -999;
							string _curType = "unknown";
							
							_amount = item.GetAmount();
							_curType = "ch_rs9";
							
							// The iap event records product, transaction, revenue from the item's
							// price, the source shop, and the item amount under the ch_rs9 key.
							Dictionary<string, string> m_log = EventLog.GetDefaultParam();
							m_log.Add("product", _transaction.ProductIdentifier.ToString());
							m_log.Add("trans_id", _transaction.TransactionIdentifier.ToString());
							m_log.Add("revenue", ShopData.GetPriceInProduct(_transaction.ProductIdentifier, items).ToString());
							m_log.Add("attempt_from", "shop");
							m_log.Add(_curType, _amount.ToString());

							Sway.trackEvent("iap", m_log);  
						}
					}
				}
			}            
		});
	}

    public void OnClickOk()
    {
        // Closes first and then raises BuyHeart, so listeners run after the close call.
        this.Close(new EventArgsClosedMsgbox(ACTIONS.ACTION_NONE));
        OnBuyHeart(EventArgs.Empty);
    }

    // buy heart에 대한 signal 처리
    public event EventHandler BuyHeart;

    protected void OnBuyHeart(EventArgs e)
    {
        EventHandler handler = BuyHeart;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    // complete part
    private void changeUiToComplete()
    {
        // btn 및 bg
        this._ButtonBuy.gameObject.SetActive(false);
        // Hides the purchase controls and shows OK, whose handler closes the popup and raises
        // BuyHeart.
        this._ImageBtnBg.gameObject.SetActive(false);
        // change OK btn
        this._ButtonOk.gameObject.SetActive(true);

        // 제목 및 memo
        GameDirector.UpdateUIText(this._TextTitle, RaldaNo.Lang.MText.GetStr("heart_popup_complete_title"));
        // After the FULL label is set, GetRemainHeart refreshes the count and, when fewer than
        // five hearts remain, writes the countdown over FULL again.
        GameDirector.UpdateUIText(this._TextMsg, RaldaNo.Lang.MText.GetStr("heart_popup_complete_desc"));

        // timeremain  convert TO "full"
        GameDirector.UpdateUIText(this._TextTimeRemain, "FULL");

        // heart amount
        GetRemainHeart();
    }

    private void ExitGame()
	{
		GameDirector.Instance.LoadScene("main");
	}

	public class EventArgsClosedMsgbox : EventArgsClosed 
	{
		public ACTIONS action;

		public EventArgsClosedMsgbox(ACTIONS pAction = ACTIONS.ACTION_NONE, bool pIsAuto = false) : base(pIsAuto) 
		{
			this.action = pAction;
		}
	}
}

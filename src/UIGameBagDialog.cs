/*
 * Runs a dialog of four coin-bought items. Each item goes to one of three stage objects, chosen by
 * GameDirector.Instance.GameMode: "classic" uses stage, "stage" uses stagestage, and any other
 * mode uses stage99balls. OnEnable disables the buttons for items the active stage reports as
 * unusable. Each click checks the item again and tries ConsumeCoin with the item key; on success
 * it closes the dialog and applies the item. When that fails, it opens the shop and remembers the
 * key, so OnShopAutoClosed can replay the same click. The coin label is refreshed in Start and on
 * every AssetChanged event, and OnDestroy removes that subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using RaldaNo.Net.DataStore;
using RaldaNo.Lang;
using RaldaNo.Graphic.Effect;

public class UIGameBagDialog : MonoBehaviour
{
	/// <summary>
	/// Coin count label. It is found in Awake, which Unity runs before Start, so it is already set
	/// when Start first calls AssetUpdated.
	/// </summary>
	private Transform _TextCoin;
	/// <summary>
	/// Item key of the latest purchase that fell through to the shop, and the value
	/// OnShopAutoClosed dispatches on. Each GoToShop call overwrites it, so only the most recent
	/// attempt is replayed.
	/// </summary>
	string autoExecuteProduct;

	/////////////////////////////////////////////////////////
	void Start()
	{
		// Any exception while finding or setting these two labels is caught and ignored, so the
		// coin label update and the event subscription below still run.
		try
		{
			// [Japan Bug] Text Display
			Text text4 = transform.Find("ButtonItem3/Text").GetComponent<Text>();
			Text text5 = transform.Find("ButtonItem4/Text").GetComponent<Text>();
			text4.text = MText.GetStr("mode_common_lineup");
			text5.text = MText.GetStr("mode_common_allclear");
			if (MText.GetLangCode() == "jp")
			{
				// Japanese labels shrink to 80% of their font size, truncated to int: a size of 40
				// becomes 32 and 35 becomes 28.
				text4.fontSize = (int)(0.8f * text4.fontSize);
				text5.fontSize = (int)(0.8f * text5.fontSize);
			}
		}
		catch (Exception)
		{
		}

		AssetUpdated();
		// Paired with the removal in OnDestroy; the handler only calls AssetUpdated.
		GameDirector.Instance.asset.AssetChanged += OnAssetChanged;
	}

	/////////////////////////////////////////////////////////
	void Update()
	{
		// Escape acts as the close button only when this dialog is the top dialog and nothing is
		// loading, so it cannot close a dialog covered by another one.
		if (Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(gameObject.name) &&
			!GameDirector.Instance.IsLoadingSomething())
			OnClickButtonClose();
	}

	/////////////////////////////////////////////////////////
	void Awake()
	{
		GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		_TextCoin = transform.Find("TextCoin");
	}

	/////////////////////////////////////////////////////////
	void OnDestroy()
	{
		GameDirector.Instance.asset.AssetChanged -= OnAssetChanged;
	}

	/////////////////////////////////////////////////////////
	void OnEnable()
	{
		// Runs each time the dialog is shown, so button states follow the current board. Any mode
		// other than "classic" or "stage" falls through to stage99balls.
		if (GameDirector.Instance.GameMode == "classic") {
			transform.Find("ButtonItem1").GetComponent<Button>().interactable = GameDirector.Instance.stage.CheckBagRemove5();
			transform.Find("ButtonItem2").GetComponent<Button>().interactable = GameDirector.Instance.stage.CheckBagBallsX2();
			transform.Find("ButtonItem3").GetComponent<Button>().interactable = GameDirector.Instance.stage.CheckBagLineUp();
			transform.Find("ButtonItem4").GetComponent<Button>().interactable = GameDirector.Instance.stage.CheckBagAllClear();
		} else if (GameDirector.Instance.GameMode == "stage") {
			transform.Find("ButtonItem1").GetComponent<Button>().interactable = GameDirector.Instance.stagestage.CheckBagRemove5();
			transform.Find("ButtonItem2").GetComponent<Button>().interactable = GameDirector.Instance.stagestage.CheckBagBallsX2();
			transform.Find("ButtonItem3").GetComponent<Button>().interactable = GameDirector.Instance.stagestage.CheckBagLineUp();
			transform.Find("ButtonItem4").GetComponent<Button>().interactable = GameDirector.Instance.stagestage.CheckBagAllClear();
		} else {
			transform.Find("ButtonItem1").GetComponent<Button>().interactable = GameDirector.Instance.stage99balls.CheckBagRemove5();
			transform.Find("ButtonItem2").GetComponent<Button>().interactable = GameDirector.Instance.stage99balls.CheckBagBallsX2();
			transform.Find("ButtonItem3").GetComponent<Button>().interactable = GameDirector.Instance.stage99balls.CheckBagLineUp();
			transform.Find("ButtonItem4").GetComponent<Button>().interactable = GameDirector.Instance.stage99balls.CheckBagAllClear();
		}
	}

	/////////////////////////////////////////////////////////
	public void OnClickButtonRemove5()
	{
		GameDirector.Instance.PlaySoundButtonClick();

		if (GameDirector.Instance.GameMode == "classic") {
			// The check is repeated here and not trusted from OnEnable, because OnShopAutoClosed
			// also calls this method after a shop visit, when the board may have changed.
			if (GameDirector.Instance.stage.CheckBagRemove5()) {
				// A false result leaves the item unused. The shop then opens with this item's coin
				// price as its auto-close minimum.
				if (GameDirector.Instance.asset.ConsumeCoin("5_clear", 0)) {
					Close();
					GameDirector.Instance.stage.UseBagItem_Remove5();
				} else
					GoToShop("5_clear", Shop.Instance.GetCoinShopPrice("5_clear"));
			}
		}
		else if (GameDirector.Instance.GameMode == "stage") {
			if (GameDirector.Instance.stagestage.CheckBagRemove5()) {
				if (GameDirector.Instance.asset.ConsumeCoin("5_clear", 0)) {
					Close();
					GameDirector.Instance.stagestage.UseBagItem_Remove5();
				} else
					GoToShop("5_clear", Shop.Instance.GetCoinShopPrice("5_clear"));
			}
		}
		else {
			if (GameDirector.Instance.stage99balls.CheckBagRemove5()) {
				if (GameDirector.Instance.asset.ConsumeCoin("5_clear", 0)) {
					Close();
					GameDirector.Instance.stage99balls.UseBagItem_Remove5();
				} else
					GoToShop("5_clear", Shop.Instance.GetCoinShopPrice("5_clear"));
			}
		}
	}

	/////////////////////////////////////////////////////////
	public void OnClickButtonBallsX2()
	{
		// Same flow as OnClickButtonRemove5, using the "ball_double" key and the BallsX2 stage
		// methods.
		GameDirector.Instance.PlaySoundButtonClick();

		if (GameDirector.Instance.GameMode == "classic") {
			if (GameDirector.Instance.stage.CheckBagBallsX2()) {
				if (GameDirector.Instance.asset.ConsumeCoin("ball_double", 0)) {
					Close();
					GameDirector.Instance.stage.UseBagItem_BallsX2();
				} else
					GoToShop("ball_double", Shop.Instance.GetCoinShopPrice("ball_double"));
			}
		}
		else if (GameDirector.Instance.GameMode == "stage") {
			if (GameDirector.Instance.stagestage.CheckBagBallsX2()) {
				if (GameDirector.Instance.asset.ConsumeCoin("ball_double", 0)) {
					Close();
					GameDirector.Instance.stagestage.UseBagItem_BallsX2();
				} else
					GoToShop("ball_double", Shop.Instance.GetCoinShopPrice("ball_double"));
			}
		}
		else {
			if (GameDirector.Instance.stage99balls.CheckBagBallsX2()) {
				if (GameDirector.Instance.asset.ConsumeCoin("ball_double", 0)) {
					Close();
					GameDirector.Instance.stage99balls.UseBagItem_BallsX2();
				} else
					GoToShop("ball_double", Shop.Instance.GetCoinShopPrice("ball_double"));
			}
		}
	}

	/////////////////////////////////////////////////////////
	public void OnClickButtonLineUp()
	{
		// Same flow as OnClickButtonRemove5, using the "line_clear" key and the LineUp stage
		// methods.
		GameDirector.Instance.PlaySoundButtonClick();

		if (GameDirector.Instance.GameMode == "classic") {
			if (GameDirector.Instance.stage.CheckBagLineUp()) {
				if (GameDirector.Instance.asset.ConsumeCoin("line_clear", 0)) {
					Close();
					GameDirector.Instance.stage.UseBagItem_LineUp();
				} else
					GoToShop("line_clear", Shop.Instance.GetCoinShopPrice("line_clear"));
			}
		}
		else if (GameDirector.Instance.GameMode == "stage") {
			if (GameDirector.Instance.stagestage.CheckBagLineUp()) {
				if (GameDirector.Instance.asset.ConsumeCoin("line_clear", 0)) {
					Close();
					GameDirector.Instance.stagestage.UseBagItem_LineUp();
				} else
					GoToShop("line_clear", Shop.Instance.GetCoinShopPrice("line_clear"));
			}
		}
		else {
			if (GameDirector.Instance.stage99balls.CheckBagLineUp()) {
				if (GameDirector.Instance.asset.ConsumeCoin("line_clear", 0)) {
					Close();
					GameDirector.Instance.stage99balls.UseBagItem_LineUp();
				} else
					GoToShop("line_clear", Shop.Instance.GetCoinShopPrice("line_clear"));
			}
		}
	}

	/////////////////////////////////////////////////////////
	public void OnClickButtonAllClear()
	{
		// Same flow as OnClickButtonRemove5, using the "all_clear" key and the AllClear stage
		// methods.
		GameDirector.Instance.PlaySoundButtonClick();

		if (GameDirector.Instance.GameMode == "classic") {
			if (GameDirector.Instance.stage.CheckBagAllClear()) {
				if (GameDirector.Instance.asset.ConsumeCoin("all_clear", 0)) {
					Close();
					GameDirector.Instance.stage.UseBagItem_AllClear();
				} else
					GoToShop("all_clear", Shop.Instance.GetCoinShopPrice("all_clear"));
			}
		}
		else if (GameDirector.Instance.GameMode == "stage") {
			if (GameDirector.Instance.stagestage.CheckBagAllClear()) {
				if (GameDirector.Instance.asset.ConsumeCoin("all_clear", 0)) {
					Close();
					GameDirector.Instance.stagestage.UseBagItem_AllClear();
				} else
					GoToShop("all_clear", Shop.Instance.GetCoinShopPrice("all_clear"));
			}
		}
		else {
			if (GameDirector.Instance.stage99balls.CheckBagAllClear()) {
				if (GameDirector.Instance.asset.ConsumeCoin("all_clear", 0)) {
					Close();
					GameDirector.Instance.stage99balls.UseBagItem_AllClear();
				} else
					GoToShop("all_clear", Shop.Instance.GetCoinShopPrice("all_clear"));
			}
		}
	}

	/////////////////////////////////////////////////////////
	public void OnClickButtonClose()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		Close();
	}

	/////////////////////////////////////////////////////////
	void Close()
	{
		// Asks the dialog manager to hide the dialog registered under this GameObject's name.
		// Every successful purchase above calls this before applying the item.
		GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);
	}
	/// <summary>
	/// Opens the shop dialog and hooks its AutoClosed event. minimumCoinToAutoClose is handed to
	/// SetAutoClose, so the shop can close itself once enough coins are held. The item key is
	/// stored so the purchase can be replayed.
	/// </summary>
	void GoToShop(string product, int minimumCoinToAutoClose) {
		GameObject dialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
		UIGameShopDialog shop = dialog.GetComponent<UIGameShopDialog>();
		shop.SetAutoClose(minimumCoinToAutoClose);
		shop.AutoClosed += OnShopAutoClosed;
		autoExecuteProduct = product;
	}
	private void OnShopAutoClosed(object sender, EventArgs e)
	{
		// Replays the click for the remembered item, which re-checks the item and consumes coins
		// through the same path. A null or unknown key matches no case and does nothing.
		switch (autoExecuteProduct)
		{
			case "5_clear":		OnClickButtonRemove5();		break;
			case "ball_double":	OnClickButtonBallsX2();		break;
			case "line_clear":	OnClickButtonLineUp();		break;
			case "all_clear":	OnClickButtonAllClear();	break;
		}
	}

	void OnAssetChanged(object sender, EventArgs e)
	{
		AssetUpdated();
	}

	void AssetUpdated()
	{
		// "n0" adds group separators and drops decimals: 12345 shows as "12,345" under an English
		// culture.
		GameDirector.UpdateUIText(_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));
	}
}

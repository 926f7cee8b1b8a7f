using System;
using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;

// The author's wrapper over the native store (billing) and sharing. The store answers on a later frame,
// as a real store does; the product list is one slot shared by whoever set it last.
public class NativePlugins
{
	static NativePlugins instance;
	public static NativePlugins Instance
	{
		get {
			if (instance == null) {
				instance = new NativePlugins();
			}
			return instance;
		}
	}

	// Compared with the transaction's TransactionState / VerificationState names.
	public readonly string PURCHASED = "PURCHASED";
	public readonly string SUCCESS = "SUCCESS";

	// The products registered with the store: coins and hearts are consumed, no-ads and balls are kept.
	static readonly BillingProduct[] CATALOGUE = {
		BillingProduct.Create("No Ads", ShopData.PRODUCT_ID_NOADS, 1.99f, "$", false),
		BillingProduct.Create("300 Coins", "coin100_099", 0.99f),
		BillingProduct.Create("1200 Coins", "coin1200_299", 2.99f),
		BillingProduct.Create("2200 Coins", "coin600_499", 4.99f),
		BillingProduct.Create("5000 Coins", "coin1400_999", 9.99f),
		BillingProduct.Create("11000 Coins", "coin3000_1999", 19.99f),
		BillingProduct.Create("60000 Coins", "coin20000_9999", 99.99f),
		BillingProduct.Create("Bounce Ball", "bounceball_299", 2.99f, "$", false),
		BillingProduct.Create("Laser Ball", "laserball_299", 2.99f, "$", false),
		BillingProduct.Create("Nano Ball", "nanoball_299", 2.99f, "$", false),
		BillingProduct.Create("Triple Ball", "tripleball_299", 2.99f, "$", false),
		BillingProduct.Create("Power Ball", "powerball_499", 4.99f, "$", false),
		BillingProduct.Create("Heart x 5", "heart_099", 0.99f),
	};

	private BillingProduct[] products;

	// The store's product list is asked for once at the start: UIMain.ClickNoAds buys products[0] in the same frame as
	// its own request, so without it a first tap on No Ads found no list (NullReferenceException before the store).
	NativePlugins()
	{
		RequestForBillingProducts(SetProducts);
	}

	public event EventHandler AuthenticateSucceed;

	public bool IsAvailable()
	{
		return true;
	}

	public void RequestForBillingProducts(Action<BillingProduct[]> callback)
	{
		GameDirector.Instance.StartCoroutine(NextFrame(() => callback(StoreStandIn.RequestProducts(CATALOGUE))));
	}

	public void SetProducts(BillingProduct[] list)
	{
		products = list;
	}

	public BillingProduct[] GetProducts()
	{
		return products;
	}

	public bool IsProductPurchased(BillingProduct product)
	{
		return StoreStandIn.IsPurchased(product);
	}

	public void BuyProduct(BillingProduct product, Action<BillingTransaction> callback)
	{
		GameDirector.Instance.StartCoroutine(NextFrame(() => callback(StoreStandIn.Buy(product))));
	}

	public void ShowShortDurationToast(string message)
	{
		RaldaNo.Util.Toast.Show(message);
	}

	// Only the device has the Facebook app to share through.
	public bool IsFBShareServiceAvailable()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	public void SharingTextToSocialNetwork()
	{
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(Constants.REVIEW_STORE_URL));
	}

	IEnumerator NextFrame(Action action)
	{
		yield return null;
		action();
	}
}

/*
 * Builds the in-app store. Awake fills a fixed catalogue of no-ads, coin-pack and ball products
 * and asks the billing plugin for localized prices, and Start clones the shopItem template once
 * per catalogue entry into the scroll view. Catalogue index i is shared by the button named
 * "ButtonItem" + (i + 1) and by slot i of the product array handed to SetProducts, so MakeShop,
 * createUI and ClickItem all depend on the same item order. A button click or BuyDirectById
 * reaches ClickItem, which either grants an already owned no-ads or ball product again or starts a
 * store purchase. CompleteIAP then credits the asset, greys out the button, logs the event and
 * raises Succeed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class ShopData : MonoBehaviour
{
    /// <summary>
    /// Resources paths for the icon sprites; createUI loads each one with Resources.Load for the
    /// catalogue entry it is passed to in MakeShop.
    /// </summary>
    private string icon_100 = UIImagePath.icon_100;
    private string icon_550 = UIImagePath.icon_550;
    private string icon_1200 = UIImagePath.icon_1200;
    private string icon_2600 = UIImagePath.icon_2600;
    private string icon_7500 = UIImagePath.icon_7500;
    private string icon_16500 = UIImagePath.icon_16500;
    private string icon_noAds = UIImagePath.icon_noAds;

    private string icon_bounce = UIImagePath.icon_ball_bounce;
    private string icon_laser = UIImagePath.icon_ball_laser;
    private string icon_nano = UIImagePath.icon_ball_nano;
    private string icon_triple = UIImagePath.icon_ball_triple;
    private string icon_power = UIImagePath.icon_ball_power;

    /// <summary>
    /// Catalogue in display order. An item's index is its button number minus one and its slot in
    /// the product array given to SetProducts.
    /// </summary>
    private List<Item> items = new List<Item>();

    /// <summary>
    /// Store identifier of the no-ads product, which is also the first catalogue entry.
    /// </summary>
    public const string PRODUCT_ID_NOADS = "ads_199";

    public GameObject shopItem;
    /// <summary>
    /// Button instance of the no-ads entry, kept so CompleteIAP can grey it out after a grant.
    /// </summary>
    private GameObject gameObjNoAds;
    /// <summary>
    /// Ball buttons keyed by ball id, which ball items carry in their coin field. Dictionary.Add in
    /// createUI throws if two ball items share an id.
    /// </summary>
    private Dictionary<int, GameObject> gameObjBall = new Dictionary<int, GameObject>();

    /// <summary>
    /// Source tag written as attempt_from in iap events. It starts as "shop", and BuyDirectById
    /// sets it to "btn_noads" for purchases started there.
    /// </summary>
    private string attemptfrom = "shop";

    public delegate void Callback_ByDirect(bool result);
    /// <summary>
    /// Stored by BuyDirectById. CompleteIAP calls it with true after no-ads or ball grants, and
    /// never for coin packs.
    /// </summary>
    public Callback_ByDirect callback_bydirect;

    /// <summary>
    /// One catalogue product: store id, category string, coin amount (or ball id for BALL items),
    /// display name, icon path, a display price and a float price used for revenue logs. The
    /// localized price is filled in later by UpdateLocalizedPrice.
    /// </summary>
    public class Item
    {
        public const string COIN = "coin";
        public const string NO_ADS = "no_ads";
        public const string BALL = "ball";
        public const string HEART = "heart";

        private string id;
        private string type;
        private int coin;
        private int amount;
        private string name;
        private string icon_image;
        private string price;
        private float price_f;
        private int sale_percent;

        private string localizedPrice;

        private string retail_price;
        private string sale_price;

        public bool isShowSale;


        /// <summary>
        /// The display price joins the currency prefix in moeny with the float's text, e.g. "$" and
        /// 0.99f give "$0.99". A positive sale_percent also computes a discounted price rounded to
        /// three decimals and sets isShowSale, so createUI switches to the sale layout; e.g. 4.99
        /// at 20% gives 4.99 - 0.998 = 3.992.
        /// </summary>
        public Item(string id, string type, int coin, string name, string icon_image, string moeny, float price, int sale_percent = 0)
        {
            this.id = id;
            this.type = type;
            this.coin = coin;
            this.amount = coin;
            this.name = name;
            this.icon_image = icon_image;
            this.price = moeny + price.ToString();
            this.price_f = price;
            this.sale_percent = sale_percent;
            if (sale_percent > 0)
            {
                double price_num = price - (price * sale_percent * 0.01);
                price_num = Math.Round(price_num, 3, MidpointRounding.AwayFromZero);
                UnityEngine.Debug.Log("price_num : " + price_num);
                sale_price = moeny + price_num.ToString();
                retail_price = moeny + price.ToString();
                isShowSale = true;
            }

        }

        /// <summary>
        /// Stores the price text reported by the store. Until this runs, GetLocalizedPrice returns
        /// null.
        /// </summary>
        public void UpdateLocalizedPrice(string localizedPrice)
        {
            this.localizedPrice = localizedPrice;
        }

        public string GetId()
        {
            return this.id;
        }
        /// <summary>
        /// Returns the category string, compared against COIN, NO_ADS or BALL. It hides
        /// object.GetType, so calls through an Item reference get this string rather than a
        /// System.Type.
        /// </summary>
        public string GetType()
        {
            return this.type;
        }
        public int GetCoin()
        {
            return this.coin;
        }
        public int GetAmount()
        {
            return this.amount;
        }
        public string GetName()
        {
            return this.name;
        }
        public string GetIcon()
        {
            return this.icon_image;
        }
        public string GetPrice()
        {
            return this.price;
        }
        public float GetPriceFloat()
        {
            return this.price_f;
        }

        public string GetRetailPrice()
        {
            return this.retail_price;
        }
        public string GetSalePrice()
        {
            return this.sale_price;
        }
        public int GetSalePercent()
        {
            return this.sale_percent;
        }

        public string GetLocalizedPrice()
        {
            return this.localizedPrice;
        }

    }

    // Use this for initialization
    private void Awake()
    {
        // Runs in Awake so the catalogue exists before any Start method runs, including createUI.
        MakeShop();
    }

    void Start()
    {
        createUI();
    }

    void MakeShop()
    {
        // Clearing first makes a repeat call rebuild the list instead of appending duplicates.
        items.Clear();
        // The order of the Add calls below fixes each product's button number and product-array
        // index; reordering them changes which button buys which store product.
        items.Add(new Item(PRODUCT_ID_NOADS, "no_ads", 0, RaldaNo.Lang.MText.GetStr("shop_item_noads"), icon_noAds, "$", 1.99f));

        items.Add(new Item("coin100_099", "coin", 300, RaldaNo.Lang.MText.GetStr("shop_item_coin300"), icon_100, "$", 0.99f));
        items.Add(new Item("coin1200_299", "coin", 1200, RaldaNo.Lang.MText.GetStr("shop_item_coin1200"), icon_550, "$", 2.99f));
        items.Add(new Item("coin600_499", "coin", 2200, RaldaNo.Lang.MText.GetStr("shop_item_coin2200"), icon_1200, "$", 4.99f));
        items.Add(new Item("coin1400_999", "coin", 5000, RaldaNo.Lang.MText.GetStr("shop_item_coin5000"), icon_2600, "$", 9.99f));
        items.Add(new Item("coin3000_1999", "coin", 11000, RaldaNo.Lang.MText.GetStr("shop_item_coin11000"), icon_7500, "$", 19.99f));
        items.Add(new Item("coin20000_9999", "coin", 60000, RaldaNo.Lang.MText.GetStr("shop_item_coin60000"), icon_16500, "$", 99.99f));

        // For ball items the coin argument carries the GameConfig.BallId value, which is used for
        // ownership checks, button lookup and grants.
        items.Add(new Item("bounceball_299", "ball", (int)GameConfig.BallId.BOUNCE, RaldaNo.Lang.MText.GetStr("shop_item_bounce_ball"), icon_bounce, "$", 2.99f));
        items.Add(new Item("laserball_299", "ball", (int)GameConfig.BallId.LASER, RaldaNo.Lang.MText.GetStr("shop_item_laser_ball"), icon_laser, "$", 2.99f));
        items.Add(new Item("nanoball_299", "ball", (int)GameConfig.BallId.NANO, RaldaNo.Lang.MText.GetStr("shop_item_nano_ball"), icon_nano, "$", 2.99f));
        items.Add(new Item("tripleball_299", "ball", (int)GameConfig.BallId.TRIPLE, RaldaNo.Lang.MText.GetStr("shop_item_triple_ball"), icon_triple, "$", 2.99f));
        items.Add(new Item("powerball_499", "ball", (int)GameConfig.BallId.POWER, RaldaNo.Lang.MText.GetStr("shop_item_power_ball"), icon_power, "$", 4.99f));

        // Entry with empty strings and zero price. It still gets a button from createUI and a slot
        // in the product array.
        items.Add(new Item(string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty, 0));

        try
        {
            UnityEngine.Debug.Log("billing IsAvailable : " + NativePlugins.Instance.IsAvailable());
            // Prices are requested only when the plugin reports billing as available. Otherwise
            // the localized prices stay null and SetProducts is not called from here.
            if (NativePlugins.Instance.IsAvailable() == true)
            {
                // Runs when the store answers, so it writes the price labels into buttons that
                // createUI has already built, finding them by name.
                NativePlugins.Instance.RequestForBillingProducts((BillingProduct[] _regProductsList) =>
                {
                    // Product array aligned with items: slot i gets the store product whose
                    // identifier equals item i's id, and stays null when the store returned no
                    // such product. ClickItem later indexes it with the catalogue index.
                    var list = new BillingProduct[items.Count];
                    for (int i = 0; i < items.Count; i++)
                    {
                        foreach (var product in _regProductsList)
                        {
                            if (items[i].GetId() == product.ProductIdentifier)
                            {
                                list[i] = product;
                                items[i].UpdateLocalizedPrice(list[i].LocalizedPrice);
                            }
                        }
                    }
                    NativePlugins.Instance.SetProducts(list);

                    // Each localized price goes into the sale label for items on sale and into the
                    // normal label otherwise, matching the label createUI left active.
                    Transform shopContent = transform.Find("Scroll View/Viewport/Content");
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i].isShowSale)
                        {
                            ((Component)shopContent.transform.Find("ButtonItem" + (i + 1) + "/TextPriceSale")).GetComponent<UnityEngine.UI.Text>().text = items[i].GetLocalizedPrice();
                        }
                        else
                        {
                            ((Component)shopContent.transform.Find("ButtonItem" + (i + 1) + "/TextPrice")).GetComponent<UnityEngine.UI.Text>().text = items[i].GetLocalizedPrice();
                        }
                    }

                }
                );
            }
        }
        catch (Exception e)
        {
            // An exception thrown while checking availability or making the request is only
            // logged, which leaves the shop without localized prices.
            UnityEngine.Debug.Log(e.Message);
        }

    }


    //アイテムの作成
    void createUI()
    {
        // Without a template no buttons are built, so no click listeners are wired.
        if (shopItem == null)
        {
            return;
        }

        //イメージのサイズ
        float height = shopItem.GetComponent<RectTransform>().sizeDelta.y;
        //Contentのサイズ変更
        transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(0, items.Count * (height + 30) - height);

        // Item i is placed at y = -i*(h+30) - 100. With h = 200, item 0 sits at -100 and item 1 at
        // -330, which leaves a 30-unit gap between rows.
        for (int i = 0; i < items.Count; i++)
        {
            // アイテムの位置を計算
            Vector2 pos = new Vector2(0, i * (height + 30) * -1 - 100);
            //完全コピー
            GameObject shopItem_instance = (GameObject)Instantiate(shopItem, new Vector2(0, 0), Quaternion.identity);

            //　商品して購買済みの場合は、グレーアウトする。
            if (items[i].GetType() == Item.NO_ADS)
            {
                // Kept even when no-ads is already owned, so a later grant can disable it again.
                gameObjNoAds = shopItem_instance;
                if (GameDirector.Instance.asset.isNoAds)
                {
                    DisableProduct(shopItem_instance);
                }
            }
            if (items[i].GetType() == Item.BALL)
            {
                // The key is the ball id stored in the coin field; CompleteIAP looks up the same
                // key.
                gameObjBall.Add(items[i].GetCoin(), shopItem_instance);
                if (GameDirector.Instance.asset.IsOwnedBall(items[i].GetCoin()))
                {
                    DisableProduct(shopItem_instance);
                }
            }

            // Under the jp language code only the first entry's title font is shrunk to 80%, e.g.
            // 40 becomes 32.
            if (i == 0 && RaldaNo.Lang.MText.GetLangCode() == "jp")
            {
                int fsize = shopItem_instance.transform.Find("TextTitle").GetComponent<UnityEngine.UI.Text>().fontSize;
                shopItem_instance.transform.Find("TextTitle").GetComponent<UnityEngine.UI.Text>().fontSize = (int)(fsize * 0.8f);
            }

            // アイテムの名称と数を設定
            shopItem_instance.name = "ButtonItem" + (i + 1);
            shopItem_instance.transform.Find("TextTitle").GetComponent<UnityEngine.UI.Text>().text = items[i].GetName();
            // Holds null unless the store answered before Start; MakeShop's callback overwrites it
            // later.
            shopItem_instance.transform.Find("TextPrice").GetComponent<UnityEngine.UI.Text>().text = items[i].GetLocalizedPrice();

            //セール表示
            shopItem_instance.transform.Find("ShopSale").gameObject.SetActive(items[i].isShowSale);
            // A sale item hides the normal price and shows the sale price, retail price and
            // percent. Other items hide the sale price, the retail price and ImageRetail instead.
            if (items[i].isShowSale)
            {
                shopItem_instance.transform.Find("TextPrice").gameObject.SetActive(false);

                shopItem_instance.transform.Find("TextPriceSale").GetComponent<UnityEngine.UI.Text>().text = items[i].GetLocalizedPrice();
                shopItem_instance.transform.Find("TextPriceRetail").GetComponent<UnityEngine.UI.Text>().text = items[i].GetRetailPrice();
                shopItem_instance.transform.Find("ShopSale/TextSale").GetComponent<UnityEngine.UI.Text>().text = items[i].GetSalePercent().ToString();
            }
            else
            {
                shopItem_instance.transform.Find("TextPriceSale").gameObject.SetActive(false);
                shopItem_instance.transform.Find("TextPriceRetail").gameObject.SetActive(false);
                shopItem_instance.transform.Find("ImageRetail").gameObject.SetActive(false);
            }

            // アイテムを content 配下に組み込む
            shopItem_instance.transform.parent = transform.Find("Scroll View/Viewport/Content");
            // アイテムの位置を設定
            shopItem_instance.transform.localPosition = pos;

            // ボタン上のアイテム画像を設定
            Sprite Image = Resources.Load<Sprite>(items[i].GetIcon());
            // Resources.Load returns null for a missing path, which leaves the Image with no
            // sprite.
            shopItem_instance.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite = Image;

            Debug.Log("shopItem_instance localpos:" + shopItem_instance.transform.localPosition + " pos:" + shopItem_instance.transform.position);

            // Button Component を取得し Click Event に 処理を追加
            setClick(shopItem_instance, i);

        }
    }
    /// <summary>
    /// Taking id as a parameter gives each listener its own copy of the catalogue index instead of
    /// sharing the loop variable.
    /// </summary>
    void setClick(GameObject shopItem_instance, int id)
    {
        shopItem_instance.GetComponent<Button>().onClick.AddListener(() => ClickItem(id));
    }

    /// <summary>
    /// Buys a product by store id without a tap on its button. It finds the catalogue index, stores
    /// the callback, sets attempt_from and then follows the click path. An unknown id reports false
    /// at once. Later the callback gets true only for no-ads or ball grants; other purchase
    /// outcomes do not call it.
    /// </summary>
    public void BuyDirectById(string productIdentifier, Callback_ByDirect callback)
    {
        int idx = -1;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].GetId() == productIdentifier)
            {
                idx = i;
                break;
            }
        }
        if (idx > -1)
        {
            attemptfrom = "btn_noads";
            callback_bydirect = callback;
            ClickItem(idx);
        }
        else
        {
            callback(false);
        }
    }

    /// <summary>
    /// id is the catalogue index, and it also indexes the array from GetProducts, so that array
    /// must stay aligned with items as MakeShop builds it.
    /// </summary>
    void ClickItem(int id)
    {
        UnityEngine.Debug.Log("click item" + (id + 1));

        //アイテムの購入
        var products = NativePlugins.Instance.GetProducts();
        UnityEngine.Debug.Log("Item, IsProductPurchased : " + NativePlugins.Instance.IsProductPurchased(products[id]) + ", name : " + products[id].Name + ", ProductIdentifier : " + products[id].ProductIdentifier);
        // An owned no-ads or ball product is granted again with no new transaction; the null
        // transid makes CompleteIAP skip the iap event. Owned coin packs fall through to
        // BuyProduct.
        if (NativePlugins.Instance.IsProductPurchased(products[id]) == true)
        {
            if (items[id].GetType() == Item.NO_ADS
                || items[id].GetType() == Item.BALL)
            {
                GameDirector.Instance.TryClosePauseDialog();
                CompleteIAP(products[id].ProductIdentifier, null);
                return;
            }
        }

        // The callback closes the pause dialog for every outcome, but grants only when the state
        // text equals PURCHASED and the verification text equals SUCCESS.
        NativePlugins.Instance.BuyProduct(products[id], (VoxelBusters.NativePlugins.BillingTransaction _transaction) =>
        {

            GameDirector.Instance.TryClosePauseDialog();

            if (_transaction.TransactionState.ToString() == NativePlugins.Instance.PURCHASED)
            {
                if (_transaction.VerificationState.ToString() == NativePlugins.Instance.SUCCESS)
                {
                    string transId = _transaction.TransactionIdentifier.ToString();
                    // A transaction id shorter than three characters, or whose first three
                    // characters uppercased differ from "GPA", grants nothing. It shows a toast
                    // and sends a fraud_iap event with the id, product and catalogue price.
                    if (transId.Length < 3 || transId.Substring(0, 3).ToUpper() != "GPA")
                    {
                        NativePlugins.Instance.ShowShortDurationToast("Invalid Receipt...");
                        // fraud_iap
                        var paramFraud = EventLog.GetDefaultParam();
                        paramFraud.Add("trans_id", _transaction.TransactionIdentifier.ToString());
                        paramFraud.Add("product", _transaction.ProductIdentifier.ToString());
                        paramFraud.Add("price", getPriceInItem(_transaction.ProductIdentifier).ToString());
                        Sway.trackEvent("fraud_iap", paramFraud);
                    }
                    else
                    {
                        CompleteIAP(_transaction.ProductIdentifier, _transaction.TransactionIdentifier);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Grants the product according to its category. An id that is not in the catalogue does
    /// nothing and does not raise Succeed. A null transid marks a grant of an owned product, so the
    /// iap event is skipped.
    /// </summary>
    private void CompleteIAP(string productid, string transid)
    {
        Item item = getItemById(productid);
        if (item != null)
        {
            // For coin packs, ch_cash1 and ch_rs5 below both carry the granted amount, e.g. 1200
            // for coin1200_299.
            int coin = getCoinInItem(productid);
            if (item.GetType() == Item.COIN)
            {
                Debug.Log("@@ coin : " + coin);
                GameDirector.Instance.asset.BuyCoin(coin);

                if (transid != null)
                {
                    // iap log
                    var param = EventLog.GetDefaultParam();
                    param.Add("ch_cash1", coin.ToString());
                    param.Add("ch_rs5", coin.ToString());
                    param.Add("attempt_from", attemptfrom);
                    param.Add("trans_id", transid);
                    param.Add("product", productid);
                    param.Add("revenue", getPriceInItem(productid).ToString());
                    Sway.trackEvent("iap", param);
                }
            }
            else if (item.GetType() == Item.NO_ADS)
            {
                GameDirector.Instance.asset.BuyNoAds();
                if (callback_bydirect != null)
                {
                    callback_bydirect(true);
                }

                DisableProduct(gameObjNoAds);

                if (transid != null)
                {
                    // iap log
                    var param = EventLog.GetDefaultParam();
                    param.Add("attempt_from", attemptfrom);
                    param.Add("trans_id", transid);
                    param.Add("product", productid);
                    param.Add("revenue", getPriceInItem(productid).ToString());
                    Sway.trackEvent("iap", param);
                }
            }
            else if (item.GetType() == Item.BALL)
            {
                // BALL購入
                GameDirector.Instance.asset.AddBallId(item.GetCoin());

                if (callback_bydirect != null)
                {
                    callback_bydirect(true);
                }

                GameObject gameObj;
                // TryGetValue lets a ball with no button pass, e.g. when createUI returned early
                // without a template.
                if (gameObjBall.TryGetValue(item.GetCoin(), out gameObj))
                {
                    DisableProduct(gameObj);
                }

                if (transid != null)
                {
                    // iap log
                    var param = EventLog.GetDefaultParam();
                    param.Add("attempt_from", attemptfrom);
                    param.Add("trans_id", transid);
                    param.Add("product", productid);
                    param.Add("revenue", getPriceInItem(productid).ToString());
                    Sway.trackEvent("iap", param);
                }
            }

            OnSucceed(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Greys out a button by tinting its Image to 80/256 (about 0.31) on each channel and making it
    /// non-interactable. A null object is ignored, which covers gameObjNoAds before createUI has
    /// run.
    /// </summary>
    private void DisableProduct(GameObject obj)
    {
        if (obj != null)
        {
            obj.GetComponent<Image>().color = new Color(80f / 256f, 80f / 256f, 80f / 256f);
            obj.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Linear search by store id in which the first match wins; a missing id gives 0, which is then
    /// logged as the price or revenue.
    /// </summary>
    private float getPriceInItem(string productIdentifier)
    {
        float ret = 0;
        foreach (Item item in items)
        {
            if (item.GetId() == productIdentifier)
            {
                ret = item.GetPriceFloat();
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns null for a missing id, and CompleteIAP then does nothing.
    /// </summary>
    private Item getItemById(string productIdentifier)
    {
        Item ret = null;
        foreach (Item item in items)
        {
            if (item.GetId() == productIdentifier)
            {
                ret = item;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// For ball items this returns the ball id, not a coin amount; a missing id gives 0.
    /// </summary>
    private int getCoinInItem(string productIdentifier)
    {
        int ret = 0;
        foreach (Item item in items)
        {
            if (item.GetId() == productIdentifier)
            {
                ret = item.GetCoin();
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Same lookup over a list the caller supplies. A null list or a missing id gives 0.
    /// </summary>
    public static float GetPriceInProduct(string productIdentifier, List<Item> items)
    {

        float ret = 0;
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].GetId() == productIdentifier)
                {
                    ret = items[i].GetPriceFloat();
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns null for a null list or a missing id.
    /// </summary>
    public static Item GetItem(string productIdentifier, List<Item> items)
    {
        Item ret = null;
        if (items == null)
        {
            return null;
        }
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].GetId() == productIdentifier)
            {
                ret = items[i];
                break;
            }
        }

        return ret;
    }

    // event
    public event EventHandler Succeed;
    /// <summary>
    /// CompleteIAP calls this after each grant of a known product; the null check skips raising
    /// when nothing is subscribed.
    /// </summary>
    public virtual void OnSucceed(EventArgs e)
    {
        if (Succeed != null)
            Succeed(this, e);
    }

}

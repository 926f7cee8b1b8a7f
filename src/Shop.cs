/*
 * Holds one lazily created catalog of two kinds of product keyed by string id: items bought with
 * coins, whose cost comes from the static COIN_ITEM fields, and in-app coin packages with a reward
 * coin count and a price. Instance builds it on first access through the private constructor.
 * Prices and rewards are read, and coin prices changed, only by id; an id missing from the
 * matching dictionary raises NotExistProductException instead of returning a default value.
 */
using System;
using System.Collections.Generic;

public class Shop
{
    private class CoinShopProduct {
        public CoinShopProduct(string pName, int pCoin)
        {
            this.name = pName;
            this.coin = pCoin;
        }
        public string name { get; set; }
        public int coin { get; set; }
    }
    private class IAPShopProduct
    {
        public IAPShopProduct(string pName, int pCoin, int pPrice)
        {
            this.name = pName;
            this.rewardCoins = pCoin;
            this.price = pPrice;
        }
        public string name { get; set; }
        public int rewardCoins { get; set; }
        public int price { get; set; }
    }

    public class NotExistProductException : Exception
    {
        public NotExistProductException(string message) : base(message) { }
    }
    public const string PRODUCT_ITEM_REMOVE5 = "5_clear";
    public const string PRODUCT_ITEM_BALLSX2 = "ball_double";
    public const string PRODUCT_ITEM_LINEUP = "line_clear";
    public const string PRODUCT_ITEM_ALLCLEAR = "all_clear";
    public const string PRODUCT_ITEM_ROULETTEBALL = "roulette_ball";
    public const string PRODUCT_ITEM_SKIPNEXT = "skip_next";
    public const string PRODUCT_ITEM_UNDO = "undo";
    public const string PRODUCT_ITEM_CONTINUE = "continue";
    public const string PRODUCT_ITEM_SPEEDUP = "speedup";

    /// <summary>
    /// Read once when the constructor copies each value into its catalog entry; changing these
    /// fields afterwards leaves the catalog as it was, so later price changes go through
    /// SetCoinShopPrice.
    /// </summary>
    public static int COIN_ITEM_REMOVE5 = 300;
    public static int COIN_ITEM_BALLSX2 = 200;
    public static int COIN_ITEM_LINEUP = 300;
    public static int COIN_ITEM_ALLCLEAR = 600;
    public static int COIN_ITEM_ROULETTEBALL = 100;
    public static int COIN_ITEM_SKIPNEXT = 900;
    public static int COIN_ITEM_UNDO = 600;
    public static int COIN_ITEM_CONTINUE = 600;
    public static int COIN_ITEM_SPEEDUP = 600;

    public const string PRODUCT_COIN_100 = "iap_coin_100";
    public const string PRODUCT_COIN_550 = "iap_coin_550";
    public const string PRODUCT_COIN_1200 = "iap_coin_1200";

    /// <summary>
    /// Each key equals its product's name, and Dictionary.Add would throw on a repeated id.
    /// </summary>
    Dictionary<string, CoinShopProduct> coinShop = new Dictionary<string, CoinShopProduct>();
    Dictionary<string, IAPShopProduct> IAPShop = new Dictionary<string, IAPShopProduct>();

    private Shop()
    {
        coinShop.Add(PRODUCT_ITEM_REMOVE5, new CoinShopProduct(PRODUCT_ITEM_REMOVE5, COIN_ITEM_REMOVE5));
        coinShop.Add(PRODUCT_ITEM_BALLSX2, new CoinShopProduct(PRODUCT_ITEM_BALLSX2, COIN_ITEM_BALLSX2));
        coinShop.Add(PRODUCT_ITEM_LINEUP, new CoinShopProduct(PRODUCT_ITEM_LINEUP, COIN_ITEM_LINEUP));
        coinShop.Add(PRODUCT_ITEM_ALLCLEAR, new CoinShopProduct(PRODUCT_ITEM_ALLCLEAR, COIN_ITEM_ALLCLEAR));
        coinShop.Add(PRODUCT_ITEM_ROULETTEBALL, new CoinShopProduct(PRODUCT_ITEM_ROULETTEBALL, COIN_ITEM_ROULETTEBALL));
        coinShop.Add(PRODUCT_ITEM_SKIPNEXT, new CoinShopProduct(PRODUCT_ITEM_SKIPNEXT, COIN_ITEM_SKIPNEXT));
        coinShop.Add(PRODUCT_ITEM_UNDO, new CoinShopProduct(PRODUCT_ITEM_UNDO, COIN_ITEM_UNDO));
        coinShop.Add(PRODUCT_ITEM_CONTINUE, new CoinShopProduct(PRODUCT_ITEM_CONTINUE, COIN_ITEM_CONTINUE));
        coinShop.Add(PRODUCT_ITEM_SPEEDUP, new CoinShopProduct(PRODUCT_ITEM_SPEEDUP, COIN_ITEM_SPEEDUP));

        // Arguments are id, coins granted and price; for example iap_coin_550 grants 550 coins at
        // a price of 5500.
        IAPShop.Add(PRODUCT_COIN_100, new IAPShopProduct(PRODUCT_COIN_100, 100, 1100));
        IAPShop.Add(PRODUCT_COIN_550, new IAPShopProduct(PRODUCT_COIN_550, 550, 5500));
        IAPShop.Add(PRODUCT_COIN_1200, new IAPShopProduct(PRODUCT_COIN_1200, 1200, 11000));
    }

    static Shop _instance;
    public static Shop Instance {
        get {
            if (_instance == null)
            {
                _instance = new Shop();
            }
            return _instance;
        }
        private set {
        }
    }

    public void SetCoinShopPrice(string name, int price)
    {
        if (!coinShop.ContainsKey(name))
        {
            throw new NotExistProductException("unknown product:" + name);
        }
        // Edits the entry in place, so every later GetCoinShopPrice on this instance returns the
        // new value.
        coinShop[name].coin = price;
    }

    public int GetCoinShopPrice(string name)
    {
        if (!coinShop.ContainsKey(name))
        {
            throw new NotExistProductException("unknown product:" + name);
        }
        return coinShop[name].coin;
    }

    /// <summary>
    /// Looks only in the IAP catalog; a coin-shop id such as undo throws here even though it exists
    /// in the other dictionary.
    /// </summary>
    public int GetIAPShopReward(string name)
    {
        if (!IAPShop.ContainsKey(name)) {
            throw new NotExistProductException("unknown product:" + name);
        }
        return IAPShop[name].rewardCoins;
    }
}

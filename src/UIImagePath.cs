/*
 * Holds fixed image path strings for shop icons, rating stars and an in-game guideline dot as
 * static read-only fields, so other code reads one shared value per image.
 */
using UnityEngine;

public class UIImagePath
{
    /// <summary>
    /// Numbered shop icons; each field's name repeats its file name, and no path carries a file
    /// extension.
    /// </summary>
    public static readonly string icon_100 = "images/popup/shop/100";
    public static readonly string icon_550 = "images/popup/shop/550";
    public static readonly string icon_1200 = "images/popup/shop/1200";
    public static readonly string icon_2600 = "images/popup/shop/2600";
    public static readonly string icon_7500 = "images/popup/shop/7500";
    public static readonly string icon_16500 = "images/popup/shop/16500";

    /// <summary>
    /// The no-ads item and each ball type share the numbered icons' shop folder.
    /// </summary>
    public static readonly string icon_noAds = "images/popup/shop/shop_noads";
    public static readonly string icon_ball_bounce = "images/popup/shop/shop_bounce";
    public static readonly string icon_ball_laser = "images/popup/shop/shop_laser";
    public static readonly string icon_ball_nano = "images/popup/shop/shop_nano";
    public static readonly string icon_ball_triple = "images/popup/shop/shop_triple";
    public static readonly string icon_ball_power = "images/popup/shop/shop_power";

    public static readonly string star_off_path = "images/popup/rating/rate_star_over";
    public static readonly string star_on_path = "images/popup/rating/rate_star_normal";

    /// <summary>
    /// The only path outside the popup folders.
    /// </summary>
    public static readonly string guideline_dot = "images/ingame/guideline1";
}

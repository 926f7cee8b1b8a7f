/// <summary>
/// Holds the string keys for on-screen text, one public const per entry, grouped by feature. Each
/// value is the constant's name without its ID_ prefix. Callers pass the constant to MText.GetStr,
/// as TestTextLoader does after MText.LoadStringMap, so the value is what the look-up receives.
/// Because these are const, each value is copied into calling code when it is compiled. Changing a
/// value therefore requires rebuilding the code that uses it.
/// </summary>
public class TextID
{
    public const string ID_99balls_info_allclear = "99balls_info_allclear";

	/// <summary>
	/// Multiplayer popup keys use the multiplay_ prefix, while the pvp keys further down use
	/// mode_pvp_; they are separate entries.
	/// </summary>
	public const string ID_multiplay_popup_processing = "multiplay_popup_processing";
	public const string ID_multiplay_popup_failtoconnect = "multiplay_popup_failtoconnect";
	public const string ID_multiplay_popup_opponentrematch = "multiplay_popup_opponentrematch";
	public const string ID_multiplay_popup_opponentlost = "multiplay_popup_opponentlost";

	/// <summary>
	/// Ball keys share the ball_ prefix and come in three families: des entries, one name entry per
	/// ball, and grade entries.
	/// </summary>
	public const string ID_ball_des_bounce = "ball_des_bounce";
    public const string ID_ball_des_double = "ball_des_double";
    public const string ID_ball_des_cross = "ball_des_cross";
    public const string ID_ball_des_power = "ball_des_power";
    public const string ID_ball_des_lightening = "ball_des_lightening";
    public const string ID_ball_des_coin = "ball_des_coin";
    public const string ID_ball_des_hole = "ball_des_hole";
    public const string ID_ball_des_plus = "ball_des_plus";
    public const string ID_ball_name_simple = "ball_name_simple";
    public const string ID_ball_name_ring = "ball_name_ring";
    public const string ID_ball_name_orange = "ball_name_orange";
    public const string ID_ball_name_apple = "ball_name_apple";
    public const string ID_ball_name_lemon = "ball_name_lemon";
    public const string ID_ball_name_tomato = "ball_name_tomato";
    public const string ID_ball_name_strawberry = "ball_name_strawberry";
    public const string ID_ball_name_kiwi = "ball_name_kiwi";
    public const string ID_ball_name_watermelon = "ball_name_watermelon";
    public const string ID_ball_name_pumpkin = "ball_name_pumpkin";
    public const string ID_ball_name_pizza = "ball_name_pizza";
    public const string ID_ball_name_cabbage = "ball_name_cabbage";
    public const string ID_ball_name_waffle = "ball_name_waffle";
    public const string ID_ball_name_hamburger = "ball_name_hamburger";
    public const string ID_ball_name_basketball = "ball_name_basketball";
    public const string ID_ball_name_volleyball = "ball_name_volleyball";
    public const string ID_ball_name_soccer = "ball_name_soccer";
    public const string ID_ball_name_baseball = "ball_name_baseball";
    public const string ID_ball_name_tennis = "ball_name_tennis";
    public const string ID_ball_name_golf = "ball_name_golf";
    public const string ID_ball_name_bowling = "ball_name_bowling";
    public const string ID_ball_name_billiard = "ball_name_billiard";
    public const string ID_ball_name_globe = "ball_name_globe";
    public const string ID_ball_name_lighting = "ball_name_lighting";
    public const string ID_ball_name_coin = "ball_name_coin";
    public const string ID_ball_name_blackhole = "ball_name_blackhole";
    public const string ID_ball_name_plus = "ball_name_plus";
    public const string ID_ball_name_small = "ball_name_small";
    public const string ID_ball_name_bounce = "ball_name_bounce";
    public const string ID_ball_name_triple = "ball_name_triple";
    public const string ID_ball_name_laser = "ball_name_laser";
    public const string ID_ball_name_nano = "ball_name_nano";
    public const string ID_ball_name_power = "ball_name_power";
    public const string ID_ball_name_bear = "ball_name_bear";
    public const string ID_ball_name_cat = "ball_name_cat";
    public const string ID_ball_name_chick = "ball_name_chick";
    public const string ID_ball_name_dog = "ball_name_dog";
    public const string ID_ball_name_monkey = "ball_name_monkey";
    public const string ID_ball_name_panda = "ball_name_panda";
    public const string ID_ball_name_pig = "ball_name_pig";
    public const string ID_ball_name_rat = "ball_name_rat";
    public const string ID_ball_name_seal = "ball_name_seal";
    public const string ID_ball_name_jupiter = "ball_name_jupiter";
    public const string ID_ball_name_saturn = "ball_name_saturn";
    public const string ID_ball_name_uranus = "ball_name_uranus";
    public const string ID_ball_name_neptune = "ball_name_neptune";
    public const string ID_ball_name_venus = "ball_name_venus";
    public const string ID_ball_name_mars = "ball_name_mars";
    public const string ID_ball_grade_normal = "ball_grade_normal";
    public const string ID_ball_grade_epic = "ball_grade_epic";
    public const string ID_ball_grade_legendary = "ball_grade_legendary";
    public const string ID_ball_grade_unique = "ball_grade_unique";
	/// <summary>
	/// Popup keys here are split into a title entry and a description entry (des). The heart popups
	/// below follow the same split, spelled desc.
	/// </summary>
	public const string ID_facebook_main_des = "facebook_main_des";
	public const string ID_facebook_popup_title = "facebook_popup_title";
	public const string ID_facebook_popup_des = "facebook_popup_des";
	public const string ID_facebook_popup_ball = "facebook_popup_ball";
	public const string ID_rating_popup_title = "rating_popup_title";
	public const string ID_rating_popup_des = "rating_popup_des";

	public const string ID_heart_msg_popup_title = "heart_msg_popup_title";
    public const string ID_heart_msg_popup_desc = "heart_msg_popup_desc";

    public const string ID_heart_popup_title = "heart_popup_title";
    public const string ID_heart_popup_desc = "heart_popup_desc";
    public const string ID_heart_popup_btn_desc = "heart_popup_btn_desc";
    public const string ID_heart_popup_complete_title = "heart_popup_complete_title";
    public const string ID_heart_popup_complete_desc = "heart_popup_complete_desc";


    public const string ID_stagemap_button = "stagemap_button";

    public const string ID_gameend_popup_fail = "gameend_popup_fail";
    public const string ID_mode_common_lineup = "mode_common_lineup";
    public const string ID_mode_common_allclear = "mode_common_allclear";
    public const string ID_mode_common_stage = "mode_common_stage";

    /// <summary>
    /// Mode keys are prefixed with the mode they name: classic, pvp, challenge or 99balls.
    /// </summary>
    public const string ID_mode_classic_start_newgame = "mode_classic_start_newgame";
    public const string ID_mode_classic_start_continue = "mode_classic_start_continue";
    public const string ID_mode_classic_end_continue = "mode_classic_end_continue";
    public const string ID_mode_classic_end_ranking = "mode_classic_end_ranking";
    public const string ID_mode_classic_end_best = "mode_classic_end_best";
	public const string ID_mode_classic_end_getball = "mode_classic_end_getball";

    public const string ID_mode_pvp_me = "mode_pvp_me";
    public const string ID_mode_pvp_win = "mode_pvp_win";
    public const string ID_mode_pvp_draw = "mode_pvp_draw";
    public const string ID_mode_pvp_lose = "mode_pvp_lose";
    public const string ID_mode_pvp_ranking = "mode_pvp_ranking";
    public const string ID_mode_pvp_wins = "mode_pvp_wins";
    public const string ID_mode_pvp_free = "mode_pvp_free";
    public const string ID_mode_pvp_match = "mode_pvp_match";

    public const string ID_mode_challenge_title = "mode_challenge_title";
    public const string ID_mode_challenge_score = "mode_challenge_score";
    public const string ID_mode_challenge_round = "mode_challenge_round";

    public const string ID_mode_99balls_title = "mode_99balls_title";

    public const string ID_resource_coin = "resource_coin";

    public const string ID_gameexit_popup_exit = "gameexit_popup_exit";
    public const string ID_gameexit_popup_descript = "gameexit_popup_descript";

    public const string ID_gamestart_popup_desc = "gamestart_popup_desc";
    public const string ID_gamestart_popup_btn = "gamestart_popup_btn";

    public const string ID_gamestage_mission = "gamestage_mission";

    public const string ID_main_button_classic = "main_button_classic";
    public const string ID_main_button_stage = "main_button_stage";
    public const string ID_main_button_pvp = "main_button_pvp";
    public const string ID_main_button_challenge = "main_button_challenge";
    public const string ID_main_button_balls = "main_button_balls";
    public const string ID_main_button_noads = "main_button_noads";

    public const string ID_main_title = "main_title";

    public const string ID_balls_popup_confirm_button = "balls_popup_confirm_button";

    public const string ID_balls_popup_getball_button = "balls_popup_getball_button";

    /// <summary>
    /// Shop keys differ only in the suffix after shop_item_, which is the same in the constant and
    /// the value.
    /// </summary>
    public const string ID_shop_item_noads = "shop_item_noads";
    public const string ID_shop_item_coin300 = "shop_item_coin300";
    public const string ID_shop_item_coin1200 = "shop_item_coin1200";
    public const string ID_shop_item_coin2200 = "shop_item_coin2200";
    public const string ID_shop_item_coin5000 = "shop_item_coin5000";
    public const string ID_shop_item_coin11000 = "shop_item_coin11000";
    public const string ID_shop_item_coin60000 = "shop_item_coin60000";
    public const string ID_shop_item_laser_ball = "shop_item_laser_ball";
    public const string ID_shop_item_nano_ball = "shop_item_nano_ball";
    public const string ID_shop_item_bounce_ball = "shop_item_bounce_ball";
    public const string ID_shop_item_power_ball = "shop_item_power_ball";
    public const string ID_shop_item_triple_ball = "shop_item_triple_ball";
}

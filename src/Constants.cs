/*
 * Holds the game's shared constants: reference resolution, shooting start point, names of dialog
 * canvases, scenes, game modes, layers, tags, save files, toast messages, reward and
 * push-notification settings, and ids for achievements and leaderboards. None of it holds state;
 * every member is a compile-time constant except POS_SHOOT_STARTING, which builds its Vector2 from
 * two float constants on each read. The canvas names must equal the GameDialogs prefab names that
 * UIDialogManager.ShowGameDialog searches, and live instances are matched against them with or
 * without Unity's "(Clone)" suffix.
 */
using UnityEngine;

//게임 상수 데이터 셋
public static class Constants
{
    /// <summary>
    /// The 1080 by 1920 reference size is what UIDialogAdjustment and UIGameAdsAdjustment scale
    /// against: a free axis becomes the screen aspect ratio times the opposite reference side.
    /// </summary>
    public const float defaultWidth = 1080;
    public const float defaultHeight = 1920;
    /// <summary>
    /// 16 / 9.0f is about 1.778, the height-to-width ratio of the 1080x1920 reference; the 9.0f
    /// forces float division, since 16 / 9 in integers is 1. UIGameAdsAdjustment compares
    /// Screen.height / Screen.width against it to detect taller screens.
    /// </summary>
    public const float defaultRatio = 16 / 9.0f; //원본 세로비율
    public const float POS_SHOOT_STARTING_X = 0f;
    public const float POS_SHOOT_STARTING_Y = -4f;
	/// <summary>
	/// Vector2 is a struct and can't be const, so the point (0, -4) is exposed as a property that
	/// returns a new value on each read.
	/// </summary>
	public static Vector2 POS_SHOOT_STARTING { get { return new Vector2(POS_SHOOT_STARTING_X, POS_SHOOT_STARTING_Y); } }

    // Dialog Cavans
    public const string CANVAS_NAME_BAGDIALOG                = "CanvasBagDialog";
    /// <summary>
    /// Showing a dialog compares these names for exact equality with GameDialogs prefab names, so a
    /// prefab renamed without its constant makes ShowGameDialog log that it can't find the dialog
    /// and return null.
    /// </summary>
    public const string CANVAS_NAME_SHOPDIALOG               = "CanvasShopDialog";
    public const string CANVAS_NAME_BALLSDIALOG              = "CanvasBallsDialog";
    public const string CANVAS_NAME_ROULETTEDIALOG           = "CanvasRouletteDialog";
    public const string CANVAS_NAME_BALLROULETTEDIALOG       = "CanvasRouletteBallDialog";
    public const string CANVAS_NAME_PAUSEDIALOG              = "CanvasPauseDialog";
    public const string CANVAS_NAME_EXITDIALOG               = "CanvasPopupExit";
    public const string CANVAS_NAME_GAMERELAYDIALOG          = "CanvasPopupGameRelay";
    public const string CANVAS_NAME_GAMEENDDIALOG            = "CanvasPopupGameEnd";
    public const string CANVAS_NAME_GAMEEND99BALLSDIALOG     = "CanvasPopupGameEnd99Balls";
    public const string CANVAS_NAME_GAMEBEGINSTAGEDIALOG     = "CanvasPopupGameBeginStage";
    public const string CANVAS_NAME_GAMEENDSTAGEMODEDIALOG   = "CanvasPopupGameEndStageMode";
    /// <summary>
    /// When hiding a dialog leaves this one or CANVAS_NAME_ROULETTEDIALOG on top, UIDialogManager
    /// resumes the game.
    /// </summary>
    public const string CANVAS_NAME_GAMEENDIMAGEMODEDIALOG   = "CanvasPopupGameEndImageMode";
    public const string CANVAS_NAME_GAMEENDPVPDIALOG         = "CanvasPopupGameEndPVP";
    public const string CANVAS_NAME_STARDIALOG               = "CanvasStarDialog";
    public const string CANVAS_NAME_FACEBOOKLIKEDIALOG       = "CanvasFacebookLikeDialog";
    public const string CANVAS_NAME_CreditDIALOG 			 = "CanvasCreditDialog";

	public const string CANVAS_NAME_BRICKART_MAP			 = "CanvasBrickArtMap";
	public const string CANVAS_NAME_CHALLENGE_MAP			 = "CanvasChallengeMap";
	public const string CANVAS_NAME_STAGE_MAP				 = "CanvasStageMap";

	public const string CANVAS_NAME_CONTINUE				 = "CanvasContinue";

    public const string CANVAS_NAME_PVP_SELECTION = "CanvasPVPSelection";
    public const string CANVAS_NAME_MSGBOX = "CanvasPopupMsgbox";
    public const string CANVAS_NAME_HEARTMSGBOX = "CanvasPopupHeartMsgbox";
    public const string CANVAS_NAME_PVPWAITING = "CanvasPopupWaitingPVP";
    public const string CANVAS_NAME_HEARTBOX = "CanvasPopupHeartbox";

    //Scene
    public const string SCENE_FIRSTLOADER                        = "firstloader";
    public const string SCENE_MAIN                               = "main";
    public const string SCENE_GAME                               = "play";
    public const string SCENE_GAME_99BALLS                       = "play99balls";
    public const string SCENE_GAME_BRICKART                      = "playbrickart";
    public const string SCENE_GAME_CHALLENGE                     = "playchallenge";
    public const string SCENE_GAME_PVP                           = "playpvp";
    public const string SCENE_GAME_STAGE                         = "playstage";

	public const string GAME_MODE_CLASSIC 						 = "classic";
	public const string GAME_MODE_99BALLS 						 = "99balls";
	public const string GAME_MODE_BRICKART 						 = "brickart";
	public const string GAME_MODE_CHALLENGE						 = "challenge";
	public const string GAME_MODE_PVP 							 = "pvp";
	public const string GAME_MODE_STAGE 						 = "stage";

    //Layer
    public const string LAYER_NAME_BOUNCING                      = "BallBouncingLayer";
    public const string LAYER_NAME_BOUNCINGBOTTOM                = "BallBouncingLayer2";

    public const float FLOAT_COMPARISION_PRECISION = 0.01f;
    //Path
    public const string FILE_SAVED_DATA                       = "bbb.dt";
    public const string FILE_SAVED_GAME_DATA = "unfinishedgame.dt";

    //Tag
    public const string TAG_CAGE = "cage";
    public const string TAG_CAGE_BOTTOM                       = "cage2";
    public const string TAG_BALL                              = "ball";
    public const string TAG_CHARACTER                         = "character";
	public const string TAG_BRICK                             = "brick";

	//item boxes
	public const string TAG_BRICK_ITEM_BALL						= "it_ball";
	public const string TAG_BRICK_ITEM_COIN 					= "it_coin";
	public const string TAG_BRICK_ITEM_CROSS					= "it_cross";
	public const string TAG_BRICK_ITEM_CROSS_V					= "it_cross_v";
	public const string TAG_BRICK_ITEM_CROSS_H					= "it_cross_h";
	public const string TAG_BRICK_ITEM_RANDOM					= "it_random";
	public const string TAG_BRICK_ITEM_BOUNCE					= "it_bounce";
	public const string TAG_BRICK_ITEM_DOUBLE					= "it_double";
	public const string TAG_BRICK_ITEM_HOLE						= "it_hole";
	public const string TAG_BRICK_ITEM_BOMB						= "it_bomb";

    //for rounded edge brick
    public const string TAG_RG_BRICK = "brick";
    /// <summary>
    /// TAG_RG_BRICK above has the same string as TAG_BRICK, so a check against either matches the
    /// same objects; the four suffixed tags are all distinct.
    /// </summary>
    public const string TAG_RG_BRICK_LB = "brick_lb";
    public const string TAG_RG_BRICK_LT = "brick_lt";
    public const string TAG_RG_BRICK_RT = "brick_rt";
    public const string TAG_RG_BRICK_RB = "brick_rb";

    public const string TAG_BRICK_DUR_SQ = "brick_dur_sq";

    //Message
    public const string MSG_TOAST_FAILTOLOADADS = "No Ads now. Try again later.";
    public const string MSG_TOAST_CANCELADS = "Ads cancelled";

    public const int FACEBOOK_LIKE_REWARD_BALLID = 18;
    
    public const int BOUND_STAGE_FOR_SPEEDUP = 30;
    /// <summary>
    /// 60*7 evaluates to 420 seconds, which is seven minutes.
    /// </summary>
    public const int REWARD_SPEEDUP_SECONDS = 60*7;

    public const int REVIEW_POPUP_ACTIVATE_STAGE = 50;


    //achievements string id mapping
    public const string ACH_TUTORIAL        = "YOUR_ACHIEVEMENT_ID_TUTORIAL";
    public const string ACH_1STITEM         = "YOUR_ACHIEVEMENT_ID_1STITEM";
    public const string ACH_NEWBIE          = "YOUR_ACHIEVEMENT_ID_NEWBIE";
    public const string ACH_SKILLED         = "YOUR_ACHIEVEMENT_ID_SKILLED";
    public const string ACH_LUCKY777        = "YOUR_ACHIEVEMENT_ID_LUCKY777";
    public const string ACH_MASTER          = "YOUR_ACHIEVEMENT_ID_MASTER";
    public const string ACH_CHALLENGER      = "YOUR_ACHIEVEMENT_ID_CHALLENGER";

    //Push Setting - keys for setting
    public const string PUSH_SETTING_KEY = "local";
    /// <summary>
    /// Each push serial has a cancel id and a delay of the same suffix below; when adding a serial,
    /// add all three entries together.
    /// </summary>
    public const string PUSH_SERIAL_MAINGIFT = "gift";
    public const string PUSH_SERIAL_FBLIKE = "fblike";
    public const string PUSH_SERIAL_DSI1 = "dsi1";
    public const string PUSH_SERIAL_DSI2 = "dsi2";
    public const string PUSH_SERIAL_DSI4 = "dsi4";
    public const string PUSH_SERIAL_DSI7 = "dsi7";
    public const int PUSH_CANCELID_MAINGIFT = 101;
    public const int PUSH_CANCELID_FBLIKE = 102;
    public const int PUSH_CANCELID_DSI1 = 111;
    public const int PUSH_CANCELID_DSI2 = 112;
    public const int PUSH_CANCELID_DSI4 = 114;
    public const int PUSH_CANCELID_DSI7 = 117;
    /// <summary>
    /// Delays are in seconds: 1800 is 30 minutes and 3600 is one hour.
    /// </summary>
    public const int PUSH_DELAYSEC_MAINGIFT = 1800;
    public const int PUSH_DELAYSEC_FBLIKE = 3600;
    /// <summary>
    /// 86400 seconds is one day, so the DSI delays come to one, two, four and seven days; the
    /// largest, 604800, is far below int.MaxValue.
    /// </summary>
    public const int PUSH_DELAYSEC_DSI1 = 86400;
    public const int PUSH_DELAYSEC_DSI2 = 86400*2;
    public const int PUSH_DELAYSEC_DSI4 = 86400*4;
    public const int PUSH_DELAYSEC_DSI7 = 86400*7;

    //FB Page
    public const string FB_PAGE_URL = "https://www.facebook.com/LorriBex-YOUR_FB_PAGE_ID/?fref=ts";
    public const string FB_APP_LINK = "fb://page/YOUR_FB_PAGE_ID";

    //review store url
    public const string REVIEW_STORE_URL = "https://play.google.com/store/apps/details?id=com.obtetro.ActionBrickBreaker.SwipeBall";

    //Leaderboards
    public const string LEADERBOARD_RANKING = "YOUR_LEADERBOARD_ID_RANKING";
    public const string LEADERBOARD_PVP = "YOUR_LEADERBOARD_ID_PVP";

	//Magic Numbers
	public const int FIRST_RUN_REWARD_COIN = 1000;
}

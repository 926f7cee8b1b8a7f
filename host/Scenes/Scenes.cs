// Fills each scene as it loads, as its scene file would (EngineHost.SceneBuilder); the menu scenes and the parts every scene has.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// Maps a scene name to its builder; the three Play99 scenes share one builder and differ
		/// only in the mode name and the two numbers passed with it.
		/// </summary>
		public static void Build(string scene)
		{
			// Roots is emptied before any builder runs, so each scene starts from an empty Roots.
			Roots.Clear();
			switch (scene) {
			case "firstloader": FirstLoader(); break;
			case "main": MainMenu(); break;
			case "play": Play(); break;
			case "play99balls": Play99("99balls", 11, 13); break;
			case "playbrickart": Play99("brickart", 28, 36); break;
			case "playchallenge": Play99("challenge", 28, 36); break;
			case "playstage": PlayStage(); break;
			case "playpvp": PlayPvp(); break;
			case "test": TestScene(); break;
			case "mapbuilder": MapBuilder(); break;
			// An unknown name only logs a warning and builds nothing, leaving Roots empty.
			default: Debug.LogWarning("host: no scene " + scene); break;
			}
		}

		/// <summary>
		/// Drops the static state the builders share: afterwards dialogs is empty and board,
		/// notationPref, hitEffect1 and hitEffect2 are null.
		/// </summary>
		public static void Reset()
		{
			dialogs.Clear();
			board = null;
			notationPref = hitEffect1 = hitEffect2 = null;
		}

		// The director's inspector values in the first scene: the loading overlay and the reward celebration.
		public static void SetUpDirector()
		{
			GameDirector gd = GameDirector.Instance;
			GameObject load = Prefab("CanvasLoading", true, typeof(Canvas), typeof(UIPopupLoading));
			Txt(load, "Message/Text");
			gd.LoadingPref = load;
			GameObject cong = Prefab("CanvasCong", false, typeof(AudioSource));
			// The celebration's label sits on a child Canvas under CanvasCong and gets an Outline;
			// BallShapeGroup gets a SpriteRenderer showing Blank.
			Add<Outline>(Txt(Make(cong, "Canvas", typeof(Canvas)), "Text").gameObject);
			Spr(cong, "BallShapeGroup/BallShape");
			Add<SpriteRenderer>(Make(cong, "BallShapeGroup")).sprite = Blank;
			gd.CongPref = cong;
			GameObject toast = Prefab("CanvasToast", true, typeof(Canvas));
			Txt(toast, "Text");
			// The toast is not handed to the director but registered under the resource path
			// RaldaNo/CanvasToast, so it is found by that name.
			EngineHost.RegisterResource("RaldaNo/CanvasToast", toast);
		}

		static Camera MainCamera()
		{
			GameObject go = Make("Main Camera", typeof(Camera), typeof(AudioListener));
			// The tag makes Camera.main return this camera, which PlaygroundSetting uses to fit
			// the board; an orthographic size of 8 shows 16 world units of height, and z -10 keeps
			// the camera in front of objects at z 0.
			go.tag = "MainCamera";
			go.transform.position = new Vector3(0, 0, -10);
			Camera c = go.GetComponent<Camera>();
			c.orthographic = true;
			c.orthographicSize = 8;
			return c;
		}

		static UIDialogManager DialogManager()
		{
			// The manager's GameDialogs list is filled from Dialogs() as the component is added.
			return Add<UIDialogManager>(Make("UIDialogManager"), m => m.GameDialogs = Dialogs());
		}

		static GameObject Canvas(string name) { return Make(name, typeof(Canvas), typeof(CanvasScaler)); }

		static void FirstLoader()
		{
			MainCamera();
			GameObject c = Canvas("Canvas");
			Txt(c, "TextLoading", "LOADING");
			// FirstSceneLoader's slider field points at a Slider made under the same canvas.
			Add<FirstSceneLoader>(c, f => f.slider = Add<Slider>(Make(c, "Slider")));
		}

		static void MainMenu()
		{
			MainCamera();
			DialogManager();
			Add<AudioSource>(Make("MainManager", typeof(MainManager)), a => a.clip = Clip("main_bgm", 60f));
			GameObject ui = Canvas("ui_main");
			UIMain m = Add<UIMain>(ui);
			Add<UIMainAdjustment>(ui);
			Img(ui, "ImageBg"); Img(ui, "ImageBottom"); Img(ui, "BannerAds/Image");
			Texts(ui, "ImageTitle/TextLang", "TextCoin", "TextHeart", "TextHeartTimeRemain", "TextGiftTimeRemain",
				"ButtonSkipStart/TextCoinNeedSkip", "ButtonSkipStart/TextStageToSkip", "ButtonGift/TextNumBtnGift", "ButtonNoAds/Text",
				"ButtonStart/Text", "ButtonStartStage/Text", "ButtonStartPvp/Text", "ButtonStart99Balls/Text", "ButtonStartChallenge/Text",
				"ButtonStartBrickArt/Text");
			Txt(ui, "ButtonBalls/TextNew", "NEW");  // the badge's authored label
			Img(ui, "ImageLockSkip"); Img(ui, "ButtonGift/ImageBtnGift"); Img(ui, "ButtonBalls/Image"); Img(ui, "ButtonBalls/ImageNew");
			m.FBBubble = Txt(ui, "ImageFBbubble/Text");
			// Names go in pairs, button path then the UIMain method it calls; ButtonHeart and
			// ButtonHeartPlus both call ClickHeart.
			Btns(ui, m, "ButtonStart", "ClickGame", "ButtonSkipStart", "ClickGameSkip", "ButtonStartStage", "ClickGameStage",
				"ButtonStartPvp", "ClickGamePVP", "ButtonStart99Balls", "ClickGame99Balls", "ButtonStartChallenge", "ClickGameChallenge",
				"ButtonStartBrickArt", "ClickGameBrickArt", "ButtonHeartPlus", "ClickHeart", "ButtonHeart", "ClickHeart",
				"ButtonGift", "ClickGift", "ButtonRank", "ClickRank", "ButtonGoogle", "ClickGoogleGameService",
				"ButtonAchievement", "ClickAchievements", "ButtonShop", "ClickShop", "ButtonCredit", "ClickCredit",
				"ButtonSnsStar", "ClickSnsStar", "ButtonBalls", "ClickBalls", "ButtonAd", "ClickAd", "ButtonNoAds", "ClickNoAds");
			GameObject sns = Make(ui, "ButtonSnsStar", typeof(UIButtonSnsStar));
			Img(sns, "facebook_hand"); Img(sns, "star");
			// The tester's canvas (UIMain hides it): language buttons and the empty admin panel.
			GameObject admin = Canvas("CanvasSettingChange");
			var lang = Add<UIGameSettingChangeMain>(admin);
			Add<GameSettingPanelMain>(admin);
			// Each language button calls its handler on UIGameSettingChangeMain, in the same
			// button-then-method pairs.
			Btns(admin, lang, "ButtonLangEn", "OnClickButton_lang_en", "ButtonLangKr", "OnClickButton_lang_kr", "ButtonLangJp", "OnClickButton_lang_jp");
		}
	}
}

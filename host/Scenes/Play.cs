// The play scenes: classic (play), 99 balls / brick art / challenge (play99balls, playbrickart, playchallenge), stage (playstage), pvp (playpvp).
using System;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// Field names for the tuning canvas's InputField_&lt;name&gt; objects, used by the classic
		/// and stage scenes.
		/// </summary>
		static readonly string[] classicFields = { "cell", "columns", "rows", "LTX", "LTY", "balls", "minV", "maxV", "radiusBall", "radiusBrick",
			"interval", "stage", "guide", "angle", "bound", "sensitive", "genBrick_bnd_low", "genBrick_prob_low", "genBrick_bnd_high",
			"genBrick_prob_high", "2x_bnd", "2x_prob", "15x_bnd", "15x_prob", "genItemBall", "genItemETC", "itemBounce", "itemCross",
			"itemDouble", "itemHole_low", "itemHole_high", "itemHole_bound", "itemRandom", "itemBoom", "unknownBrick" };
		/// <summary>
		/// The 99 balls, brick art and challenge scenes use their own field list, including line
		/// and last-line generation values.
		/// </summary>
		static readonly string[] fields99 = { "columns", "rows", "cell", "LTX", "LTY", "balls", "minV", "maxV", "radiusBall", "radiusBrick",
			"interval", "stage", "guide", "angle", "bound", "sensitive", "genBrick_first_line", "genBrick_last_line", "genBrick_prob_inline",
			"genBrick_prob_lastline", "genBrick_dur_inline", "genBrick_dur_lastline", "genItemETC_inline", "genItemETC_lastline", "itemBounce",
			"itemCross", "itemDouble", "itemRandom", "itemHole", "brick_destroy", "item_firsthit", "allclear_multiple", "roulette_bound" };
		/// <summary>
		/// Each name X is wired from Button_X to the method OnClickButton_X on UIGameSettingChange.
		/// </summary>
		static readonly string[] adminButtons = { "GETSCORECOIN", "ADMINCOIN", "ADMINCOINSET0", "ADMINGETBALLALL", "ADMINGETHEART",
			"ADMINHEARTZERO", "ADMINOPENALLSTAGE", "ADMINSTARRESET", "ADMINGETSTAR" };

		// The tester's canvas (the HUD hides it; `show CanvasSettingChange` brings it back): named input fields, admin buttons.
		static GameObject Tuning(string[] inputs, bool admin)
		{
			GameObject c = Canvas("CanvasSettingChange");
			foreach (string f in inputs) {
				// Each field becomes Panel/InputField_<name>, an Image and an InputField with
				// Placeholder and Text children, for example Panel/InputField_cell.
				GameObject inp = Make(c, "Panel/InputField_" + f, typeof(Image), typeof(InputField));
				Txt(inp, "Placeholder"); Txt(inp, "Text");
			}
			if (admin) {
				// The admin script and its buttons are added only when admin is true; every caller
				// shown passes true.
				var ch = Add<UIGameSettingChange>(c);
				foreach (string b in adminButtons) Btn(c, "Button_" + b, ch, "OnClickButton_" + b);
				// Counters for the four item skills, under Panel_ProbabilityItem.
				Texts(c, "Panel_ProbabilityItem/Text_skillBallRemove_count", "Panel_ProbabilityItem/Text_skillBallDouble_count",
					"Panel_ProbabilityItem/Text_skillLineUp_count", "Panel_ProbabilityItem/Text_skillAllClear_count");
			}
			return c;
		}

		static void Banner()
		{
			GameObject c = Canvas("CanvasBannerAds");
			// The banner canvas carries UIGameAdsAdjustment and an image, a text and an icon under
			// BannerAds.
			Add<UIGameAdsAdjustment>(c);
			Img(c, "BannerAds/Image"); Txt(c, "BannerAds/banner_text"); Img(c, "BannerAds/banner_icon");
		}

		static void Play()
		{
			// The classic board passes 7 and 9, the same values given to the stage and PVP fields.
			Field<GameStage>(7, 9);
			Add<GameSettingPanel>(Tuning(classicFields, true));
			UIGamePlay hud;
			Hud("CanvasGame", out hud);
			Banner();
		}

		static void Play99(string mode, int columns, int rows)
		{
			Field<GameStage99Balls>(columns, rows);
			// Every mode except "99balls" also gets a SpawnBrickArt object carrying
			// ConvertImageToBrick.
			if (mode != "99balls") Make("SpawnBrickArt", typeof(ConvertImageToBrick));
			GameObject t = Tuning(fields99, true);
			Add<UIGameSettingPanel99Balls>(t);
			// Two toggles are added to the tuning panel after UIGameSettingPanel99Balls.
			foreach (string g in new[] { "Toggle_EnableTriangleBrick", "Toggle_EnablePresetDuration" }) Make(t, "Panel/" + g, typeof(Image), typeof(Toggle));
			UIGamePlay99Balls hud;
			GameObject c = Hud("CanvasGame", out hud);
			hud.ScoreSlider = Add<Slider>(Make(c, "ScoreSlider"));
			// The all-clear tutorial is a separate Canvas prefab with one text, handed to the HUD
			// as a template.
			GameObject tut = Prefab("AllClearTut", true, typeof(Canvas));
			Txt(tut, "TextAllClearTut");
			hud.AllClearTutPref = tut;
			Banner();
		}

		static void PlayStage()
		{
			Field<GameStagestage>(7, 9);
			Add<GameSettingPanel>(Tuning(classicFields, true));
			UIGamePlayStage hud;
			// The stage HUD adds a score panel, mission texts, a score slider and three star
			// images on the common HUD canvas.
			GameObject c = Hud("CanvasGame", out hud);
			Make(c, "ScorePanel");
			Txt(c, "TargetPanel/TextMissionTitle");
			hud.MissionBrick = Txt(c, "TargetPanel/TextMissionBrick");
			hud.MissionScore = Txt(c, "ScorePanel/TextScore");
			hud.ScoreSlider = Add<Slider>(Make(c, "ScorePanel/Slider"));
			hud.Star1 = StarImage(c, "ScorePanel/Star1"); hud.Star2 = StarImage(c, "ScorePanel/Star2"); hud.Star3 = StarImage(c, "ScorePanel/Star3");
			Banner();
		}

		static Image StarImage(GameObject c, string path)
		{
			Image i = Img(c, path);
			// Each star image holds "inactive" and "active" child images, both using the Blank
			// sprite.
			Img(i.gameObject, "inactive").sprite = Blank;
			Img(i.gameObject, "active").sprite = Blank;
			return i;
		}

		static void PlayPvp()
		{
			Field<GameStagepvp>(7, 9);
			UIGamePlayPVP hud;
			GameObject c = Hud("CanvasGame", out hud);
			// The PVP HUD shows the match timer as a slider, plus name, score, avatar and flag for
			// both players.
			hud.ScoreTimer = Add<Slider>(Make(c, "ScoreTimer"));
			Txt(c, "InfoSelf/TextName");
			hud.MyName = Txt(c, "InfoSelf/TextMyName"); hud.MyScore = Txt(c, "InfoSelf/TextScore");
			hud.MyAvatar = Img(c, "InfoSelf/ImageAvatar"); hud.MyFlag = Img(c, "InfoSelf/ImageFlag");
			hud.OpponentName = Txt(c, "InfoOpponent/TextName"); hud.OpponentScore = Txt(c, "InfoOpponent/TextScore");
			hud.OpponentAvatar = Img(c, "InfoOpponent/ImageAvatar"); hud.OpponentFlag = Img(c, "InfoOpponent/ImageFlag");
			Banner();
		}
	}
}

// The dialog prefabs of UIDialogManager.GameDialogs: objects, texts, buttons (OnClick entries) and inspector fields the dialog scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// Built dialog prefabs keyed by name; Dlg overwrites an entry when the same name is built
		/// again.
		/// </summary>
		static readonly Dictionary<string, GameObject> dialogs = new Dictionary<string, GameObject>();

		// A dialog prefab: a Canvas root with the dialog's script and the screen-ratio adjustment.
		static void Dlg<T>(string name, Action<GameObject, T> fill) where T : Component
		{
			// A UI prefab, so it gets a RectTransform, carrying a Canvas, UIDialogAdjustment and
			// the dialog's own script T.
			GameObject d = Prefab(name, true, typeof(Canvas), typeof(UIDialogAdjustment), typeof(T));
			// fill receives both the root and the script, so it can create the children and assign
			// the script's inspector fields in one pass.
			fill(d, d.GetComponent<T>());
			dialogs[name] = d;
		}

		public static GameObject[] Dialogs()
		{
			// Everything is rebuilt when nothing has been built yet or when any prefab has been
			// destroyed (it then compares equal to null); Clear runs first, so no stale entry
			// survives.
			if (dialogs.Count == 0 || dialogs.Values.Any(d => d == null)) { dialogs.Clear(); MakeDialogs(); }
			return dialogs.Values.ToArray();
		}

		static void MakeDialogs()
		{
			// main menu
			Dlg<UIPopupExit>("CanvasPopupExit", (d, c) => {
				Texts(d, "TextTitle", "TextDescription");
				Btns(d, c, "ButtonOk", "OnClickExitConfirm", "ButtonClose", "OnClickClose");
			});
			Dlg<UICreditDialog>("CanvasCreditDialog", (d, c) => { Txt(d, "TextCredit", "CREDIT"); Btn(d, "ButtonClose", c, "OnClickButtonClose"); });
			Dlg<UIGameFacebookLike>("CanvasFacebookLikeDialog", (d, c) => {
				c.title = Txt(d, "TextTitle"); c.description = Txt(d, "TextDescription"); c.ballName = Txt(d, "TextBallName");
				Txt(d, "ButtonLike/Text");
				Btn(d, "ButtonLike", c, "OnClickButtonFacebook");
				Btn(d, "ButtonClose", c, "OnClickButtonClose");
			});
			Dlg<UIGameStarDialog>("CanvasStarDialog", (d, c) => {
				c.title = Txt(d, "TextTitle"); c.description = Txt(d, "TextDescription");
				// Each star button passes its own number from 1 to 5 as the OnClick argument to
				// the same method.
				for (int i = 1; i <= 5; i++) Btn(d, "ButtonStar" + i, c, "OnClickButtonStar", i);
				Btns(d, c, "ButtonConfirm", "OnClickButtonConfirm", "ButtonClose", "OnClickButtonClose");
			});
			Dlg<UIPopupContinue>("CanvasContinue", (d, c) => {
				Txt(d, "ButtonNew/Text"); Txt(d, "ButtonContinue/Text");
				Btns(d, c, "ButtonNew", "OnClickNew", "ButtonContinue", "OnClickContinue", "ButtonClose", "OnClickClose");
			});
			Dlg<UIPopupHeartbox>("CanvasPopupHeartbox", (d, c) => {
				Texts(d, "TextTitle", "TextMsg", "ImageHeart/TextAmount", "TextTimeRemain", "ButtonBuy/TextPrice", "ButtonBuy/TextDesc");
				Img(d, "ImageBtnBg");
				Btns(d, c, "ButtonBuy", "OnClickBuy", "ButtonClose", "OnClickClose");
				// Ok starts off: the game turns it on only once hearts are bought or refilled to full (changeUiToComplete).
				Off(Btn(d, "ButtonOk", c, "OnClickOk").gameObject);
			});
			Dlg<UIPopupHeartMsgbox>("CanvasPopupHeartMsgbox", (d, c) => {
				c.TextResult = Txt(d, "TextResult"); Texts(d, "TextTitle", "TextMsg");
				Btns(d, c, "ButtonMain", "OnClickMain", "ButtonClose", "OnClickClose");
			});
			Dlg<UIPopupMsgbox>("CanvasPopupMsgbox", (d, c) => { c.TextResult = Txt(d, "TextResult"); Btn(d, "ButtonOk", c, "OnClickClose"); });
			Dlg<UIPopupConfirm>("DialogPopupConfirm", (d, c) => {
				c.TextResult = Txt(d, "TextResult");
				Btns(d, c, "ButtonOk", "OnClickOK", "ButtonCancel", "OnClickCancel", "ButtonClose", "OnClickClose");
			});
			Dlg<UIGameShopDialog>("CanvasShopDialog", (d, c) => {
				// The scroll content must exist under the prefab; the shop item template is
				// attached separately through ShopData below.
				Make(d, "Scroll View/Viewport/Content");
				c.VerticalScroll = Add<Scrollbar>(Make(d, "Scroll View/Scrollbar Vertical"));
				Btns(d, c, "ButtonAds", "OnClickButtonAds", "ButtonClose", "OnClickButtonClose");
				Add<ShopData>(d).shopItem = ShopItem();
			});
			Dlg<UIGameBallsDialog>("CanvasBallsDialog", (d, c) => {
				Texts(d, "ButtonConfirm/Text", "ButtonBalls/Text", "Panel/Text_ball", "Panel/Text_grade", "Panel/Text_size", "Panel/Text_skill");
				Make(d, "Panel/GameObject_balls");
				// Image_new gets a child Text reading "NEW", so screen shows the badge when it is
				// active.
				Txt(Img(d, "Image_new").gameObject, "Text", "NEW");
				Btns(d, c, "ButtonConfirm", "OnClickButtonConfirm", "ButtonBalls", "OnClickButtonGetBallsRoulette", "ButtonFB", "OnClickButtonFB",
					"ButtonShop", "OnClickButtonGotoShop", "ButtonNext", "OnClickButtonNext", "ButtonPrev", "OnClickButtonPrev", "ButtonClose", "OnClickButtonClose");
			});
			Dlg<UIGameRoulette>("CanvasRouletteDialog", (d, c) => {
				RouletteParts(d);
				// The wheel has a Canvas of its own, under which the Roulette script sits.
				Add<Roulette>(Make(d, "Roulette", typeof(Canvas)));
				Btn(d, "CanvasLastOrder/ButtonStart", c, "OnClickButtonRun");
				Btn(d, "ButtonClose", c, "OnClickButtonClose");
			});
			Dlg<UIGameRouletteBall>("CanvasRouletteBallDialog", (d, c) => {
				RouletteParts(d);
				// The tutorial arrow sprite exists only in the ball roulette; both roulettes share
				// RouletteParts.
				Spr(d, "CanvasLastOrder/ImageTutArrow");
				Add<RouletteBall>(Make(d, "Roulette", typeof(Canvas)));
				Btn(d, "CanvasLastOrder/ButtonStart", c, "OnClickButtonRun");
				Btn(d, "ButtonClose", c, "OnClickButtonClose");
			});
			Dlg<UIMapStage>("CanvasStageMap", (d, c) => {
				// MapParts fills the script's stage button template, scroll content and scrollbar
				// through out parameters.
				MapParts(d, out c.StageButtonPref, out c.ScrollViewTran, out c.VerticalScroll);
				// The stage map uses the shared Blank sprite for stars and arrows, while the brick
				// art and challenge maps get a star sprite named "star", which IconLabel prints
				// once a star is lit.
				c.StarYellow = Blank; c.ArrowRight = Blank; c.ArrowTop = Blank;
				c.slider = Add<Slider>(Make(d, "Slider"));
				Txt(d, "RewardCoinContainer/TextCoin"); Txt(d, "RewardCoinContainer/ButtonReward/Text");
				Btn(d, "RewardCoinContainer/ButtonReward", c, "OnClickGetCoin");
				Btn(d, "ButtonClose", c, "OnClickClose");
			});
			// Both maps use one builder and the UIMapBrickArt script and differ only by name.
			foreach (string map in new[] { "CanvasBrickArtMap", "CanvasChallengeMap" })
				Dlg<UIMapBrickArt>(map, (d, c) => {
					MapParts(d, out c.StageButtonPref, out c.ScrollViewTran, out c.VerticalScroll);
					c.StarYellow = Icon("star"); c.ArrowRight = Blank; c.ArrowTop = Blank;
					Btn(d, "ButtonClose", c, "OnClickClose");
				});

			// in game
			Dlg<UIPopupPause>("CanvasPauseDialog", (d, c) => {
				// The four sound icons are named sprites, so the IconLabel on the two sound
				// buttons prints which state the pause script chose.
				c.btn_bgm_on = Icon("music on"); c.btn_bgm_off = Icon("music off"); c.btn_effect_on = Icon("sound on"); c.btn_effect_off = Icon("sound off");
				Btns(d, c, "ButtonSound", "OnClickSound", "ButtonSoundBgm", "OnClickSoundBgm", "ButtonResume", "OnClickResume", "ButtonMain", "OnClickMain");
				// Each sound button needs a child "Icon" text and an Image (added by Btn) before
				// IconLabel's LateUpdate can read them.
				foreach (string b in new[] { "ButtonSound", "ButtonSoundBgm" }) { Txt(d, b + "/Icon"); Add<IconLabel>(Make(d, b)); }
				// ButtonSave exists but starts inactive, wired to the same OnClickMain as
				// ButtonMain.
				Off(Btn(d, "ButtonSave", c, "OnClickMain").gameObject);
			});
			Dlg<UIGameBagDialog>("CanvasBagDialog", (d, c) => {
				Txt(d, "TextCoin"); Txt(d, "ButtonItem3/Text"); Txt(d, "ButtonItem4/Text");
				Btns(d, c, "ButtonItem1", "OnClickButtonRemove5", "ButtonItem2", "OnClickButtonBallsX2", "ButtonItem3", "OnClickButtonLineUp",
					"ButtonItem4", "OnClickButtonAllClear", "ButtonClose", "OnClickButtonClose");
			});
			Dlg<UIPopupRelay>("CanvasPopupGameRelay", (d, c) => {
				Texts(d, "TextTitle", "TextCountdown");
				c.PriceTag = Txt(d, "ButtonCoin/TextPrice");
				Btns(d, c, "ButtonCoin", "OnClickButtonCoin", "ButtonAds", "OnClickButtonAds", "ButtonClose", "OnClickClose");
			});
			Dlg<UIPopupEnd>("CanvasPopupGameEnd", (d, c) => {
				Texts(d, "TextTitle", "TextStage", "RankingPanel/TextRankTitle", "RankingPanel/RankAuth/TextBest", "ButtonBalls/Text");
				// RankAuth was already created by the Texts call above; Make finds it and returns
				// that object instead of making a second one.
				GameObject auth = Make(d, "RankingPanel/RankAuth");
				Texts(auth, "TextMyRanking", "RankingGap/TextRankPost", "TextBestScore");
				Img(auth, "RankingGap/ImageGap");
				c.RankingAuth = auth;
				// RankNoAuth is itself the button, and its GameObject is what the script toggles.
				c.RankingNoAuth = Btn(d, "RankingPanel/RankNoAuth", c, "OnClickRankNoAuth").gameObject;
				c.RankingLoading = Make(d, "RankingPanel/RankLoading");
				Btn(auth, "ButtonRank", c, "OnClickRankAuth");
				c.BtnGetBall = Btn(d, "ButtonBalls", c, "OnClickButtonGetBallsRoulette");
				c.BtnGetCoin = Btn(d, "ButtonAds", c, "OnClickButtonAds");
				c.BtnMain = Btn(d, "ButtonMain", c, "OnClickMain");
			});
			Dlg<UIPopupEnd99Balls>("CanvasPopupGameEnd99Balls", (d, c) => {
				c.slider = Add<Slider>(Make(d, "Slider"));
				c.scoreProgress = Txt(d, "TextScore"); c.scoreBound = Txt(d, "TextScoreBound");
				// UnitMultiple starts inactive, and the script's multiple label is its child Text.
				c.unitMultiple = Off(Make(d, "UnitMultiple")); c.multiple = Txt(c.unitMultiple, "Text");
				c.BtnGame = Btn(d, "ButtonGame", c, "OnClickGame");
				Btns(d, c, "ButtonMain", "OnClickMain", "ButtonClose", "OnClickClose");
			});
			Dlg<UIPopupEndImageMode>("CanvasPopupGameEndImageMode", (d, c) => {
				c.slider = Add<Slider>(Make(d, "Slider"));
				c.stageText = Txt(d, "TextStage"); c.scoreBound = Txt(d, "TextScore");
				// Each unit gets as many star images as its number: UnitStar1 has ImageStar1, and
				// UnitStar3 has ImageStar1 through ImageStar3.
				c.unitIndicator1 = Stars(d, "UnitStar1", 1); c.unitIndicator2 = Stars(d, "UnitStar2", 2); c.unitIndicator3 = Stars(d, "UnitStar3", 3);
				c.starYellow = Icon("star");
				c.BtnNext = Btn(d, "ButtonNext", c, "OnClickNext");
				c.BtnRetry = Btn(d, "ButtonRetry", c, "OnClickRetry");
				c.BtnClose = Btn(d, "ButtonClose", c, "OnClickClose");
				Btn(d, "ButtonMain", c, "OnClickMain");
			});
			Dlg<UIPopupBeginStage>("CanvasPopupGameBeginStage", (d, c) => {
				Texts(d, "TextStage", "TextMission", "TextMissionTitle", "ButtonStart/Text");
				// These are plain images without IconLabel, so they print nothing to screen.
				for (int i = 1; i <= 3; i++) Img(d, "UnitStar" + i + "/ImageStar" + i);
				Btn(d, "ButtonStart", c, "OnClickGame");
			});
			Dlg<UIPopupEndStageMode>("CanvasPopupGameEndStageMode", (d, c) => {
				c.slider = Add<Slider>(Make(d, "Slider"));
				c.slider_reward = Add<Slider>(Make(d, "RewardCoinContainer/Slider"));
				c.stageText = Txt(d, "TextStage"); c.scoreBound = Txt(d, "TextScoreBound");
				Texts(d, "TextScore", "TextFail", "RewardCoinContainer/TextCoin", "RewardCoinContainer/ButtonReward/Text");
				c.unitIndicator1 = Stars(d, "UnitStar1", 1); c.unitIndicator2 = Stars(d, "UnitStar2", 2); c.unitIndicator3 = Stars(d, "UnitStar3", 3);
				// Here the star sprite is Blank, unlike the image mode's named "star" icon.
				c.starYellow = Blank;
				c.BtnNext = Btn(d, "ButtonNext", c, "OnClickNext");
				c.BtnRetry = Btn(d, "ButtonRetry", c, "OnClickRetry");
				c.BtnClose = Btn(d, "ButtonClose", c, "OnClickClose");
				Btn(d, "ButtonMain", c, "OnClickMain");
				Btn(d, "RewardCoinContainer/ButtonReward", c, "OnClickGetCoin");
			});
			Dlg<UIPopupPVPWaiting>("CanvasPopupWaitingPVP", (d, c) => {
				c.myAvatar = Img(d, "InfoSelf/ImageAvatar"); c.myCountryFlag = Img(d, "InfoSelf/ImageFlag");
				c.opAvatar = Img(d, "InfoOpponent/ImageAvatar"); c.opCountryFlag = Img(d, "InfoOpponent/ImageFlag");
				// The opponent candidate panel starts hidden, with its own avatar, flag and name.
				c.OpponentObj = Off(Make(d, "InfoOpponent/Candidate"));
				Img(c.OpponentObj, "ImageAvatar"); Img(c.OpponentObj, "ImageFlag"); Txt(c.OpponentObj, "TextName");
				c.LoadingObj = Make(d, "Loading");
				c.TextMatch = Off(Txt(d, "TextMatch").gameObject);
				Btn(d, "ButtonClose", c, "OnClickClose");
			});
			Dlg<UIPopupEndPVP>("CanvasPopupGameEndPVP", (d, c) => {
				c.TextResult = Txt(d, "TextResult"); c.TextWins = Txt(d, "TextWins");
				Txt(d, "InfoSelf/TextName");
				c.InfoMe_Name = Txt(d, "InfoSelf/TextMyName"); c.InfoMe_Score = Txt(d, "InfoSelf/TextScore");
				c.InfoMe_Avatar = Img(d, "InfoSelf/ImageAvatar"); c.InfoMe_Flag = Img(d, "InfoSelf/ImageFlag"); c.InfoMe_Ball = Img(d, "InfoSelf/ImageBall");
				c.InfoOp_Name = Txt(d, "InfoOpponent/TextName"); c.InfoOp_Score = Txt(d, "InfoOpponent/TextScore");
				c.InfoOp_Avatar = Img(d, "InfoOpponent/ImageAvatar"); c.InfoOp_Flag = Img(d, "InfoOpponent/ImageFlag"); c.InfoOp_Ball = Img(d, "InfoOpponent/ImageBall");
				c.MsgBox = Off(Make(d, "MsgBox")); Txt(c.MsgBox, "TextMessage");
				Texts(d, "RankingPanel/TextRankTitle", "RankingPanel/RankAuth/TextBest");
				// The chained assignment stores RankAuth in the script and keeps it for the
				// children that follow.
				GameObject auth = c.RankingAuth = Make(d, "RankingPanel/RankAuth");
				Texts(auth, "TextMyRanking", "RankingGap/TextRankPost", "TextBestScore");
				Img(auth, "RankingGap/ImageGap");
				c.RankingLoading = Make(d, "RankingPanel/RankLoading");
				c.BtnRematch = Btn(d, "ButtonRematch", c, "OnClickRematch");
				Btn(d, "ButtonClose", c, "OnClickClose");
			});

			// map builder
			Dlg<DialogSetMapSize>("DialogSetMapSize", (d, c) => {
				// Each input gets a child "Text", which both the script and the set command
				// update.
				Add<InputField>(Make(d, "InputX")); Add<InputField>(Make(d, "InputY"));
				c.TextX = Txt(d, "InputX/Text"); c.TextY = Txt(d, "InputY/Text");
				Btn(d, "ButtonOk", c, "OnClickOK");
			});
			Dlg<DialogSetBrickDuration>("DialogSetDuration", (d, c) => {
				Add<InputField>(Make(d, "InputDuration")); c.TextDuration = Txt(d, "InputDuration/Text");
				Btn(d, "ButtonOk", c, "OnClickOK");
			});
		}

		static void RouletteParts(GameObject d)
		{
			Make(d, "CanvasLastOrder", typeof(Canvas));
			Spr(d, "Roulette_arrow");
			Txt(d, "TopBox/TextGold");
		}

		// A blank sprite named for the icon it stands for; IconLabel prints that name, as the player sees the icon.
		static Sprite Icon(string name)
		{
			// A new sprite shares Blank's texture and rect, centred; only its name differs, and
			// that name is what IconLabel displays.
			Sprite s = Sprite.Create(Blank.texture, Blank.rect, new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}

		static GameObject Stars(GameObject d, string path, int n)
		{
			GameObject u = Make(d, path);
			for (int i = 1; i <= n; i++) StarImg(u, "ImageStar" + i);
			return u;
		}

		// A star image: once lit (the sprite "star"), IconLabel shows it to `screen`.
		static void StarImg(GameObject parent, string path)
		{
			// Every star image gets a child "Icon" text and an IconLabel, which reads the image's
			// sprite name each frame.
			GameObject s = Img(parent, path).gameObject;
			Txt(s, "Icon");
			Add<IconLabel>(s);
		}

		// A stage map: the scroll view and the stage button template (TextStage, ImageLock, ImageStar1..3).
		static void MapParts(GameObject d, out Button pref, out RectTransform content, out Scrollbar scroll)
		{
			// The cast holds because d is a UI prefab, so Make gives every child under it a
			// RectTransform.
			content = (RectTransform)Make(d, "Scroll View/Viewport/Content").transform;
			scroll = Add<Scrollbar>(Make(d, "Scroll View/Scrollbar Vertical"));
			// The stage button template is a separate prefab, not a child of the dialog.
			GameObject b = Prefab("ButtonStage", true, typeof(Image), typeof(Button));
			Txt(b, "TextStage"); Img(b, "ImageLock");
			for (int i = 1; i <= 3; i++) StarImg(b, "ImageStar" + i);
			pref = b.GetComponent<Button>();
		}

		// ShopData's item template: a button with title, prices, sale badge and icon.
		static GameObject ShopItem()
		{
			// The item template is 900×200, a UI prefab with an Image and a Button.
			GameObject p = Prefab("ShopItem", true, typeof(Image), typeof(Button));
			((RectTransform)p.transform).sizeDelta = new Vector2(900, 200);
			Texts(p, "TextTitle", "TextPrice", "TextPriceSale", "TextPriceRetail", "ShopSale/TextSale");
			Img(p, "ImageRetail"); Img(p, "Image");
			return p;
		}
	}

	// Shows a button's icon (its Image's sprite name) in its child Text "Icon", for the screen command.
	class IconLabel : MonoBehaviour
	{
		/// <summary>
		/// Runs in LateUpdate, after the scripts' Update, so a sprite changed during the frame is
		/// shown the same frame; with no sprite the label is empty.
		/// </summary>
		void LateUpdate()
		{
			Sprite s = GetComponent<Image>().sprite;
			transform.Find("Icon").GetComponent<Text>().text = s == null ? "" : s.name;
		}
	}
}

using System.Linq;
using Xunit;

namespace Tests
{
	// Shop, roulettes, balls dialog, ads, Google Play, the Facebook like reward — from main, as a player.
	public class ShopAndRewardsTests
	{
		const string Content = "CanvasShopDialog/Scroll View/Viewport/Content/";

		static string[] Repeat(string command, int n) { return Enumerable.Repeat(command, n).ToArray(); }

		// The text printed after the last `marker`.
		static string After(string output, string marker) { return output.Substring(output.LastIndexOf(marker)); }

		// The product list with the store's prices; buying asks the store, which answers unpaid (nothing
		// granted); the shop's ad button spins the coin roulette.
		[Fact]
		public void ShopListsProductsBuyingStaysUnpaidAndTheAdSpinsTheRoulette()
		{
			string o = HostRun.Play(HostRun.PastTutorial(), "wait 3", "click ui_main/ButtonShop", "wait 1", "screen",
				"click " + Content + "ButtonItem2", "wait 1", "screen", "click CanvasShopDialog/ButtonAds", "wait 8", "screen");
			Assert.Contains("ButtonItem2/TextTitle: 300 Coins", o);
			Assert.Contains("ButtonItem12/TextPrice: $4.99", o);
			Assert.Contains("[Store] Buy coin100_099: FAILED", o);
			Assert.DoesNotContain("trackEvent iap ", o);
			string afterBuy = After(o, "click CanvasShopDialog/ButtonAds");
			Assert.Contains("Show()REWARD_DIALOG_SHOP_BUTTON", afterBuy);
			Assert.Contains("ad_info=shop", afterBuy);
			Assert.DoesNotContain("ui_main/TextCoin: 1,000", afterBuy);
		}

		// Main's No Ads button, the first thing tapped after the start, reaches the store (unpaid: kept).
		[Fact]
		public void NoAdsButtonAsksTheStoreWhichAnswersUnpaid()
		{
			string o = HostRun.Play(HostRun.PastTutorial(), "wait 3", "click ui_main/ButtonNoAds", "wait 2", "buttons");
			Assert.Contains("[Store] Buy ads_199: FAILED", o);
			Assert.DoesNotContain("error: NullReferenceException", o);
			Assert.Contains("ui_main/ButtonNoAds", After(o, "[Store] Buy ads_199"));
		}

		// The gift button shows a reward ad, the wheel spins and closes itself, the coins are granted
		// and the gift timer restarts; the ball gacha costs 100 coins and grants a ball.
		[Fact]
		public void GiftAndBallGachaSpinTheirWheelsAndGrant()
		{
			string o = HostRun.Play(HostRun.PastTutorial(), "wait 3", "click ui_main/ButtonGift", "wait 8", "screen",
				"click ui_main/ButtonBalls", "wait 1", "click CanvasBallsDialog/ButtonBalls", "wait 1",
				"click CanvasRouletteBallDialog/CanvasLastOrder/ButtonStart", "wait 5", "screen");
			Assert.Contains("Show()REWARD_MAIN_COIN_GIFT", o);
			Assert.Contains("ad_info=main}", o);
			Assert.Contains("ui_main/TextGiftTimeRemain: 30:00", o);
			Assert.Contains("CanvasRouletteBallDialog(Clone)/TopBox/TextGold: -100", o);
			Assert.Contains("trackEvent gacha_ball", o);
			Assert.Contains("ch_cash1=-100, ball_get=[{\"ball_id\"", o);
		}

		// The carousel shows grade, size and skill; viewing a new ball clears its badge; the selected
		// ball's skill applies in the next game (PLUS: 3 more balls).
		[Fact]
		public void SelectedBallAppliesInTheNextGameAndViewingClearsNew()
		{
			var cmds = new[] { "wait 3", "screen", "click ui_main/ButtonBalls", "wait 1", "screen" }
				.Concat(Repeat("click CanvasBallsDialog/ButtonNext", 11)).Concat(new[] { "screen" })
				.Concat(Repeat("click CanvasBallsDialog/ButtonPrev", 11)).Concat(new[] { "screen" })
				.Concat(Repeat("click CanvasBallsDialog/ButtonPrev", 20))
				.Concat(new[] { "screen", "click CanvasBallsDialog/ButtonConfirm", "wait 1", "click ui_main/ButtonStart", "wait 3", "screen" });
			string o = HostRun.Play(HostRun.PastTutorial("show CanvasSettingChange", "click CanvasSettingChange/Button_ADMINGETBALLALL"), cmds.ToArray());
			string[] screens = o.Split("[scene main]");  // main, the newest ball, 11 on, back, 20 back
			Assert.Contains("ui_main/ButtonBalls/TextNew: NEW", screens[1]);
			Assert.Contains("Text_ball: MARS", screens[2]);
			Assert.Contains("CanvasBallsDialog(Clone)/Image_new/Text: NEW", screens[2]);
			Assert.Contains("Text_ball: HAMBURGER\nCanvasBallsDialog(Clone)/Panel/Text_grade: Normal\nCanvasBallsDialog(Clone)/Panel/Text_size: 1.8CM", screens[3]);
			Assert.Contains("Text_ball: MARS", screens[4]);
			Assert.DoesNotContain("Image_new/Text: NEW", screens[4]);
			Assert.Contains("Text_ball: PLUS\nCanvasBallsDialog(Clone)/Panel/Text_grade: Epic\nCanvasBallsDialog(Clone)/Panel/Text_size: 1.5CM\nCanvasBallsDialog(Clone)/Panel/Text_skill: Starts with 3 more balls.", o);
			Assert.Contains("CanvasGame/TextBalls: 4", o);
		}

		// The PLUS ball's 3 balls stay when the tuning panel restarts the 99 balls board.
		[Fact]
		public void PlusBallKeepsItsBallsWhenTheBoardRestarts()
		{
			var cmds = new[] { "wait 3", "click ui_main/ButtonBalls", "wait 1" }.Concat(Repeat("click CanvasBallsDialog/ButtonPrev", 20))
				.Concat(new[] { "click CanvasBallsDialog/ButtonConfirm", "wait 1", "click ui_main/ButtonStart99Balls", "wait 3", "show CanvasSettingChange",
					"set CanvasSettingChange/Panel/InputField_genBrick_dur_inline 1", "wait 2", "screen" });
			string o = HostRun.Play(HostRun.PastTutorial("show CanvasSettingChange", "click CanvasSettingChange/Button_ADMINGETBALLALL"), cmds.ToArray());
			Assert.Contains("CanvasGame/TextBalls: 102", After(o, "[scene play99balls]"));
		}

		// Each position maps to its ad: the main bottom reward ad runs its reward; in a stage the top
		// banner shows, and resuming from pause shows the stage interstitial, which ends when the app comes back.
		[Fact]
		public void AdPositionsShowTheirAdsAndRunTheirCallbacks()
		{
			string main = HostRun.Play(HostRun.PastTutorial(), "wait 3", "click ui_main/ButtonAd", "wait 8", "screen");
			Assert.Contains("[UnityAds] rewardedVideo Finished", main);
			Assert.Contains("ad_info=main_bottom", main);
			string stage = HostRun.Play(HostRun.NewData(), "wait 3", "click CanvasPopupGameBeginStage/ButtonStart", "wait 1",
				"click CanvasGame/ButtonPause", "wait 1", "click CanvasPauseDialog/ButtonResume", "wait 1", "background", "foreground", "wait 1");
			Assert.Contains("Show()BANNER_INGAME_TOP_STAGE", stage);
			Assert.Contains("[AdMob] BannerView.Show YOUR_ADMOB_BANNER_UNIT_ID", stage);
			Assert.Contains("[AdMob] InterstitialAd.Show YOUR_ADMOB_INTERSTITIAL_STAGE_UNIT_ID", stage);
			Assert.Contains("trackTimedEventEnd req_interstitial", stage);
			Assert.Contains("result=COMPLETE}", stage);
		}

		// Sign-in (desktop) and the leaderboard/achievement screens from main; a new best is reported;
		// game over loads the weekly rank for the end popup.
		[Fact]
		public void GooglePlaySignsInReportsScoresAndLoadsTheWeeklyRank()
		{
			var cmds = new[] { "wait 3", "click ui_main/ButtonRank", "click ui_main/ButtonAchievement", "click ui_main/ButtonStart", "wait 3" }
				.Concat(Enumerable.Range(0, 7).SelectMany(i => new[] { "drag 540 900 100 950", "frames 3", "click CanvasGame/ButtonSkipNext", "wait 2" }))
				.Concat(new[] { "click CanvasPopupGameRelay/ButtonClose", "wait 3", "screen" });
			string o = HostRun.Play(HostRun.PastTutorial(), cmds.ToArray());
			Assert.Contains("kind=google, email=FakeUserEmail@where.me", o);
			Assert.Contains("[GooglePlayGames] ShowLeaderboardUI", o);
			Assert.Contains("[GooglePlayGames] ShowAchievementsUI", o);
			Assert.Contains("[GooglePlayGames] ReportScore 2 to LEADERBOARD_ID_PLACEHOLDER", o);
			Assert.Contains("LoadScores YOUR_LEADERBOARD_ID PlayerCentered 1 Public Weekly", o);
			Assert.Contains("CanvasPopupGameEnd(Clone)/RankingPanel/TextRankTitle: Weekly Rank", o);
		}

		// Main's SNS button opens the page; back in the app, ball 18 and 50 coins are granted, once.
		[Fact]
		public void FacebookLikeRewardsOnce()
		{
			string o = HostRun.Play(HostRun.PastTutorial(), "wait 3", "click ui_main/ButtonSnsStar", "background", "foreground", "wait 1", "screen",
				"click ui_main/ButtonSnsStar", "background", "foreground", "wait 5", "screen");
			Assert.Contains("[APP] OpenURL https://www.facebook.com/", o);
			Assert.Contains("reward_type=facebook, ball_get=[{\"ball_id\":\"18\"", o);
			Assert.Contains("CanvasCong(Clone)/Canvas/Text: LIGHTNING", o);
			Assert.Single(o.Split("reward_type=facebook").Skip(1));
			Assert.Contains("ui_main/TextCoin: 1,050", After(o, "[scene main]"));
		}
	}
}

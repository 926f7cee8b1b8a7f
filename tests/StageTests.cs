using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	public class StageTests
	{
		const string Begin = "CanvasPopupGameBeginStage/ButtonStart", End = "CanvasPopupGameEndStageMode/";
		const string MapStage = "CanvasStageMap/Scroll View/Viewport/Content/ButtonStage(Clone)";
		// The tutorial (stage 1) from the splash, cleared in three shots.
		static readonly string[] Tutorial = { "wait 5", "pos obj_tut_hand", "pos obj_tut_guideline", "click " + Begin, "wait 1",
			"drag 540 1000 600 1100", "wait 10", "drag 540 1000 300 1100", "wait 10", "drag 540 1000 10 500", "wait 10" };
		// From a stage's begin popup back to main through the pause menu.
		static readonly string[] ToMain = { "click " + Begin, "click CanvasGame/ButtonPause", "wait 1", "click CanvasPauseDialog/ButtonMain", "wait 7" };

		static string[] Cmds(params object[] parts)
		{
			return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
		}

		// Tutorial and stage 2 cleared with stars; on the next start the map opens up to stage 3, trades 5 stars
		// for 50 coins, and stage 3 starts with its table's 8 balls and spends a heart.
		[Fact]
		public void StagesGiveStarsAndTheMapTradesThemAndOpensTheNext()
		{
			string data = HostRun.NewData();
			string first = HostRun.Play(data, Cmds(Tutorial, "click " + End + "ButtonNext", "wait 7", "screen",
				"click " + Begin, "wait 1", "drag 540 1000 600 1100", "wait 10", "drag 540 1000 200 1100", "wait 10",
				"drag 996 672 996 672", "wait 20", "screen"));
			Assert.Contains("obj_tut_hand at", first);
			Assert.Contains("obj_tut_guideline at", first);
			Assert.Contains("id=0, stars_gain=3, stars=3, ch_stars=3", first);
			Assert.Contains("CanvasPopupGameBeginStage(Clone)/TextMission: x 11", first);
			Assert.Contains("id=1, stars_gain=6, stars=6, ch_stars=3", first);
			Assert.Contains("CanvasPopupGameEndStageMode(Clone)/TextStage: Stage 2", first);

			string second = HostRun.Play(data, Cmds("wait 5", "click ui_main/ButtonStartStage", "wait 1",
				"click CanvasStageMap/RewardCoinContainer/ButtonReward", "wait 1", "screen", "click " + MapStage + "2", "wait 3", "screen", ToMain, "screen"));
			Assert.Contains("Content/ButtonStage(Clone)2/TextStage: 3", second);
			Assert.DoesNotContain("Content/ButtonStage(Clone)3/TextStage", second);
			Assert.Contains("ch_stars=-5, ch_rs2=50", second);
			Assert.Contains("ui_main/TextCoin: 1,071", second);
			Assert.Contains("CanvasStageMap(Clone)/Slider = 0.2", second);
			Assert.Contains("CanvasPopupGameBeginStage(Clone)/TextStage: Stage 3", second);
			Assert.Contains("CanvasGame/TextBalls: 8", second);
			Assert.Contains("ui_main/TextHeart: 4", second.Substring(second.LastIndexOf("[scene ")));
		}

		// Five stages started spend the five hearts; with none the map opens the heart box instead of the stage,
		// its unpaid purchase grants nothing, it offers no Ok that starts the stage, and the refill countdown runs on the clock.
		[Fact]
		public void NoHeartsOpenTheHeartBoxAndBuyingStaysUnpaid()
		{
			string data = HostRun.NewData();
			var round = Cmds("click ui_main/ButtonStartStage", "click " + MapStage + "0", "wait 2", ToMain);
			string run = HostRun.Play(data, Cmds("wait 5", ToMain, round, round, round, round, "screen", "click ui_main/ButtonStartStage",
				"click " + MapStage + "0", "wait 2", "click CanvasPopupHeartbox/ButtonBuy", "sleep 2",
				"click CanvasPopupHeartbox/ButtonOk", "wait 3", "screen"));
			Assert.Contains("CanvasPopupHeartbox(Clone)/ImageHeart/TextAmount: 0", run);
			Assert.Contains("[Store] Buy heart_099: FAILED", run);
			Assert.Contains("inactive: CanvasPopupHeartbox/ButtonOk", run);
			Assert.Equal(5, Regex.Matches(run, "trackEvent stage_beg").Count);
			string last = run.Substring(run.LastIndexOf("[scene "));
			Assert.StartsWith("[scene main]", last);
			Assert.Contains("ui_main/TextHeart: 0", last);
			Assert.Matches(@"ui_main/TextHeartTimeRemain: 29:[45]\d", last);
		}

		// The map's last star reward (100 stars, 500 coins) ends the trade: no next tier, so the button stays off.
		[Fact]
		public void TheLastStarRewardEndsTheTrade()
		{
			string data = HostRun.PastTutorial();
			HostRun.Play(data, Cmds("wait 3", "click ui_main/ButtonStart99Balls", "wait 2", "show CanvasSettingChange",
				Enumerable.Repeat("click CanvasSettingChange/Button_ADMINGETSTAR", 7).ToArray(), "click CanvasSettingChange/Button_ADMINCOIN"));
			string run = HostRun.Play(data, Cmds("wait 3", "click ui_main/ButtonStartStage", "wait 2",
				Enumerable.Repeat(new[] { "click CanvasStageMap/RewardCoinContainer/ButtonReward", "wait 2" }, 7).SelectMany(c => c).ToArray(), "buttons", "screen"));
			Assert.Contains("ch_stars=-25, ch_rs2=500", run);
			Assert.Contains("RewardCoinContainer/ButtonReward (disabled)", run);
			Assert.Contains("RewardCoinContainer/TextCoin: 0\n", run.Replace("\r", ""));
		}

		// Stage 5's map has 9 rows: its bottom 7 fill the board at the start and the next row comes in after a shot.
		[Fact]
		public void ALongMapFeedsOneRowATurn()
		{
			string run = HostRun.Play(HostRun.NewData(), Cmds("wait 5", "click " + Begin, "show CanvasSettingChange",
				"click CanvasSettingChange/Button_ADMINOPENALLSTAGE", ToMain.Skip(1).ToArray(), "click ui_main/ButtonStartStage",
				"click " + MapStage + "4", "wait 3", "screen", "click " + Begin, "drag 540 1000 600 1100", "wait 10", "screen"));
			string[] screens = run.Split(new[] { "[scene playstage]" }, System.StringSplitOptions.None);
			Assert.Contains("TextMission: x 26", screens[screens.Length - 2]);
			Assert.Contains("bricks: 2 2 2 2 3 3 4 4 4 4 4 4 4\n", screens[screens.Length - 2]);
			Assert.Contains(" 6 6 6 6 6 6 6\n", screens[screens.Length - 1]);
		}

		// With no heart left, Retry in the end popup opens the heart box and the stage does not start again.
		[Fact]
		public void RetryWithoutHeartsOpensTheHeartBox()
		{
			string run = HostRun.Play(HostRun.NewData(), Cmds(Tutorial, "show CanvasSettingChange", "click CanvasSettingChange/Button_ADMINHEARTZERO",
				"click " + End + "ButtonRetry", "wait 7", "screen"));
			Assert.Contains("CanvasPopupHeartbox(Clone)/ImageHeart/TextAmount: 0", run);
			Assert.Single(Regex.Matches(run, "trackEvent stage_beg"));
		}
	}
}

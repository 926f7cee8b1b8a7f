using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	// Classic mode (jobs 5-9), played from the start: the tutorial stage is left through its first shot and
	// the pause menu, then main → Start (a new game, or the continue dialog when one is saved).
	public class ClassicTests
	{
		static readonly string[] ToMain = { "wait 5", "click CanvasPopupGameBeginStage/ButtonStart", "wait 1", "drag 540 900 500 1300",
			"wait 8", "click CanvasGame/ButtonPause", "wait 1", "click CanvasPauseDialog/ButtonMain", "wait 8" };
		static readonly string[] Shoot = { "drag 540 900 500 1300", "wait 12" };
		// A flat shot to the left, its balls gathered at once: the rows come down almost untouched.
		static readonly string[] Skip = { "drag 540 900 100 950", "frames 3", "click CanvasGame/ButtonSkipNext", "wait 2" };

		static string[] Cmds(params object[] parts)
		{
			return parts.SelectMany(p => p is string s ? new[] { s } : (IEnumerable<string>)p).ToArray();
		}

		static string NewGame(string data, params object[] cmds)
		{
			return HostRun.Play(data, Cmds(ToMain, "click ui_main/ButtonStart", "wait 3", Cmds(cmds)));
		}

		static string Turns(int n, string[] turn) { return string.Join("\n", Enumerable.Repeat(string.Join("\n", turn), n)); }

		// The last screen's texts (after the last "[scene" line).
		static string Last(string output) { return output.Substring(output.LastIndexOf("[scene")); }

		// The brick labels of a screen, sorted (the restored board makes its labels in another order).
		static string Bricks(string screen) { return string.Join(" ", Regex.Match(screen, "bricks: (.*)").Groups[1].Value.Split(' ').OrderBy(x => x)); }

		// A new game has a row; a shot ends its turn: the stage and best go up and a new row comes.
		[Fact]
		public void ShotEndsTheTurnAndTheNextRowComes()
		{
			string o = NewGame(HostRun.NewData(), "screen", Shoot, "screen");
			int first = o.IndexOf("[scene play]");
			Assert.True(first >= 0, o);
			Assert.Contains("CanvasGame/TextStage: 1\n", o.Substring(first));
			Assert.Matches(@"bricks: \d", o.Substring(first));
			string after = Last(o);
			Assert.Contains("CanvasGame/TextStage: 2\n", after);
			Assert.Contains("CanvasGame/TextMaxStage: 2\n", after);
			Assert.Matches(@"bricks: \d", after);
		}

		// Rows reach the bottom → continue for 600 coins clears the bottom rows; the next game over asks
		// 1,200; declined → the end popup (stage, weekly rank from the leaderboard; an ad spins the coin roulette) → main.
		[Fact]
		public void GameOverContinuesForCoinsThenEndsToMain()
		{
			string o = NewGame(HostRun.NewData(), Turns(7, Skip), "screen", "click CanvasPopupGameRelay/ButtonCoin", "wait 6", "screen",
				Turns(5, Skip), "screen", "click CanvasPopupGameRelay/ButtonClose", "wait 1", "screen",
				"click CanvasPopupGameEnd/ButtonAds", "wait 10", "click CanvasPopupGameEnd/ButtonMain", "wait 8", "screen");
			Assert.Contains("CanvasPopupGameRelay(Clone)/ButtonCoin/TextPrice: 600\n", o);
			Assert.Contains("CanvasGame/TextCoin: 400\n", o);
			Assert.Contains("CanvasPopupGameRelay(Clone)/ButtonCoin/TextPrice: 1,200\n", o);
			Assert.Matches(@"CanvasPopupGameEnd\(Clone\)/TextStage: \d+", o);
			Assert.Contains("RankingPanel/TextRankTitle: Weekly Rank", o);
			Assert.Contains("LoadScores YOUR_LEADERBOARD_ID PlayerCentered 1 Public Weekly", o);
			Assert.Contains("[UnityAds] rewardedVideo Finished", o);
			Assert.Contains("[scene main]", Last(o));
			Assert.Matches(@"ui_main/TextCoin: (4[2-9]\d|[5-7]\d\d)\n", Last(o));  // 400 and the end roulette's 20-300
		}

		// After two turns the game is quit; on the next start Continue brings back stage, balls and board;
		// New starts over at stage 1.
		[Fact]
		public void QuitGameContinuesOnNextStartAndNewStartsOver()
		{
			string data = HostRun.NewData();
			string played = Last(NewGame(data, Shoot, Shoot, "screen"));
			string[] again = { "wait 3", "click CanvasFacebookLikeDialog/ButtonClose", "wait 1", "click ui_main/ButtonStart", "wait 1" };
			string resumed = HostRun.Play(data, Cmds(again, "screen", "click CanvasContinue/ButtonContinue", "wait 3", "screen"));
			Assert.Contains("CanvasContinue(Clone)/ButtonContinue/Text: Continue", resumed);
			string back = Last(resumed);
			foreach (string line in played.Split('\n').Where(l => l.StartsWith("CanvasGame/TextStage") || l.StartsWith("CanvasGame/TextBalls")))
				Assert.Contains(line + "\n", back);
			Assert.Equal(Bricks(played), Bricks(back));
			string fresh = Last(HostRun.Play(data, Cmds(again, "click CanvasContinue/ButtonNew", "wait 3", "screen")));
			Assert.Contains("CanvasGame/TextStage: 1\n", fresh);
		}

		// Undo (600 coins) takes the shot back; gathering the balls brings the next row.
		[Fact]
		public void UndoTakesTheShotBackAndGatherGoesOn()
		{
			string o = NewGame(HostRun.NewData(), "screen", "drag 540 900 500 1300", "wait 0.3", "click CanvasGame/ButtonUndo", "wait 2", "screen",
				Skip, "screen");
			string[] screens = Regex.Split(o, @"(?=\[scene play\])").Where(s => s.StartsWith("[scene play]")).ToArray();
			string before = screens[screens.Length - 3], undone = screens[screens.Length - 2], next = screens[screens.Length - 1];
			Assert.Contains("CanvasGame/TextCoin: 400\n", undone);
			Assert.Contains("CanvasGame/TextStage: 1\n", undone);
			Assert.Equal(Bricks(before), Bricks(undone));
			Assert.Contains("CanvasGame/TextStage: 2\n", next);
		}

		// Speed-up bought for 600 coins shows 06:59 counting down (mm:ss, by the clock); with too few
		// coins left, a second purchase (undo) opens the shop instead.
		[Fact]
		public void SpeedUpRunsItsTimerAndTooFewCoinsOpenTheShop()
		{
			string o = NewGame(HostRun.NewData(), "click CanvasGame/ButtonSpeed", "sleep 2.2", "screen",
				"drag 540 900 500 1300", "wait 0.3", "click CanvasGame/ButtonUndo", "wait 1", "screen");
			Assert.Matches(@"CanvasGame/ButtonSpeed/TextTime: 06:5[0-8]\n", o);
			Assert.Contains("CanvasGame/TextCoin: 400\n", Last(o));
			Assert.Contains("CanvasShopDialog(Clone)", Last(o));
		}

		// Remove 5, balls ×2 and line up spend 300/200/300 coins; all clear (600) with 200 left opens the
		// shop, whose ad roulette earns coins until the shop closes itself and all clear runs.
		[Fact]
		public void BagItemsSpendCoinsAndTheShopRetriesAllClear()
		{
			string[] bag = { "click CanvasGame/ButtonBag", "wait 0.5" };
			string o = NewGame(HostRun.NewData(), Turns(4, Skip), "wait 1",
				bag, "click CanvasBagDialog/ButtonItem1", "wait 3", "screen",
				bag, "click CanvasBagDialog/ButtonItem2", "wait 1", "screen",
				bag, "click CanvasBagDialog/ButtonItem3", "wait 4", "screen",
				bag, "click CanvasBagDialog/ButtonItem4", "wait 1", "screen",
				Turns(25, new[] { "click CanvasShopDialog/ButtonAds", "wait 8" }), "wait 8", "screen");
			Assert.Contains("CanvasGame/TextCoin: 700\n", o);
			Assert.Contains("CanvasGame/TextBalls: 2\n", o);
			Assert.Contains("CanvasGame/TextCoin: 200\n", o);
			Assert.Contains("CanvasShopDialog(Clone)", o);
			Assert.Contains("[UnityAds] rewardedVideo Finished", o);
			Assert.Equal(4, Regex.Matches(o, "ReportProgress YOUR_ACHIEVEMENT_ID_ITEM").Count);  // each item used once, all clear after the shop
			Assert.DoesNotContain("CanvasShopDialog", Last(o));
		}
	}
}

using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	// 99 balls, brick art and challenge, played from the start: a new profile plays the tutorial's first shot,
	// leaves it by pause → Main, and picks the mode on the main menu. The tester's panel (CanvasSettingChange) eases the board:
	// bricks of 1, no items (so no holes swallowing the balls: the image boards come out the same each time).
	public class ImageAnd99BallsTests
	{
		static readonly string[] ToMain = { "wait 3", "click CanvasPopupGameBeginStage/ButtonStart", "wait 1", "drag 540 600 400 1200", "wait 10",
			"click CanvasGame/ButtonPause", "click CanvasPauseDialog/ButtonMain", "background", "foreground", "wait 3" };
		static readonly string[] EasyBoard = { "show CanvasSettingChange", "set CanvasSettingChange/Panel/InputField_genBrick_dur_inline 1",
			"set CanvasSettingChange/Panel/InputField_genBrick_dur_lastline 1", "set CanvasSettingChange/Panel/InputField_genItemETC_inline 0" };
		// One image-mode round: aim, let the volley run, gather what is left.
		static readonly string[] Round = { "drag 540 600 700 1300", "wait 30", "click CanvasGame/ButtonSkipNext", "wait 3" };

		static string[] Cmds(params object[] parts)
		{
			return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
		}

		// The number after the last "<prefix>" printed.
		static int Last(string output, string prefix)
		{
			MatchCollection m = Regex.Matches(output, Regex.Escape(prefix) + "(-?[0-9,]+)");
			return int.Parse(m[m.Count - 1].Groups[1].Value.Replace(",", ""));
		}

		// One volley of 99 balls; the session adds to the 4000 the admin button gave; the popup counts up to x1,
		// the roulette pays its coins and takes 4000 back; Game plays again from the rest, Main goes back.
		[Fact]
		public void NinetyNineBallsScoreTurnsIntoRouletteCoins()
		{
			string o = HostRun.Play(HostRun.NewData(), Cmds(ToMain, "click ui_main/ButtonStart99Balls", "wait 3", "screen", EasyBoard,
				"click CanvasSettingChange/Button_GETSCORECOIN", "click CanvasSettingChange/Button_GETSCORECOIN",
				"click CanvasSettingChange/Button_GETSCORECOIN", "click CanvasSettingChange/Button_GETSCORECOIN",
				"drag 540 600 200 1000", "wait 60", "click CanvasGame/ButtonSkipNext", "wait 1", "screen", "wait 40", "screen",
				"click CanvasPopupGameEnd99Balls/ButtonGame", "background", "foreground", "wait 1", "screen",
				"drag 540 600 200 1000", "wait 1", "click CanvasGame/ButtonSkipNext", "wait 5", "click CanvasPopupGameEnd99Balls/ButtonMain",
				"background", "foreground", "wait 2", "screen"));
			Assert.Contains("[scene play99balls]", o);
			Assert.Contains("CanvasGame/TextBalls: 99", o);
			Assert.Contains("CanvasGame/TextMaxStage: 4000", o);
			int session = Last(o.Substring(0, o.IndexOf("CanvasPopupGameEnd99Balls(Clone)/TextScore")), "CanvasGame/TextStage: ");
			Assert.True(session > 0);
			Assert.Contains("CanvasPopupGameEnd99Balls(Clone)/TextScoreBound: / 4000", o);
			Assert.Contains("CanvasPopupGameEnd99Balls(Clone)/UnitMultiple/Text: x1", o);
			int paid = Last(o, "reward_type=99balls, ch_score1=-4000, ch_rs2=");
			Assert.True(paid > 0);
			string again = o.Substring(o.IndexOf("click CanvasPopupGameEnd99Balls/ButtonGame"));
			Assert.Contains("CanvasGame/TextMaxStage: " + session + "\n", again);
			Assert.Contains("CanvasGame/TextStage: 0\n", again);
			Assert.Equal("[scene main]", Regex.Matches(o, @"\[scene \w+\]").Cast<Match>().Last().Value);
		}

		// Undo (600 coins) mid-volley restores the board and takes the undone shot's points back (ScoreFor99Balls.RestoreRound).
		[Fact]
		public void NinetyNineBallsUndoTakesThePointsBack()
		{
			string o = HostRun.Play(HostRun.NewData(), Cmds(ToMain, "click ui_main/ButtonStart99Balls", "wait 3", EasyBoard,
				"drag 540 600 200 1000", "wait 10", "screen", "click CanvasGame/ButtonUndo", "wait 1", "screen"));
			int cut = o.IndexOf("click CanvasGame/ButtonUndo");
			Assert.True(Last(o.Substring(0, cut), "CanvasGame/TextStage: ") > 0);
			Assert.Contains("skill_type=undo, category=99balls", o);
			Assert.Equal(0, Last(o.Substring(cut), "CanvasGame/TextStage: "));
			Assert.Equal(99, Last(o.Substring(cut), "CanvasGame/TextBalls: "));
		}

		// Main → Brick Art → picture 1 (the blank art gives an 8×8 block); 3 rounds; the share destroyed gives the stars
		// (50/60/70 %); Retry plays it again; on the next start the map shows the stars and, with one or more, picture 2 opens.
		[Fact]
		public void BrickArtPictureGivesStarsKeptOnTheMap()
		{
			string data = HostRun.NewData();
			string o = HostRun.Play(data, Cmds(ToMain, "click ui_main/ButtonStartBrickArt", "wait 1", "buttons",
				"click CanvasBrickArtMap/Scroll View/Viewport/Content/ButtonStage(Clone)0", "wait 3", "screen",
				EasyBoard, Round, Round, Round, "wait 30", "screen", "buttons",
				"click CanvasPopupGameEndImageMode/ButtonRetry", "background", "foreground", "wait 2", "screen"));
			Assert.Contains("CanvasBrickArtMap(Clone)/Scroll View/Viewport/Content/ButtonStage(Clone)1 (disabled)", o);
			Assert.Contains("[scene playbrickart]", o);
			Assert.Contains("bricks: " + string.Join(" ", Enumerable.Repeat("98", 8)), o);
			Assert.Contains("CanvasGame/TextMaxStage: 3 / 3", o);
			int cut = o.IndexOf("click CanvasPopupGameEndImageMode/ButtonRetry");
			int percent = Last(o.Substring(0, cut), "CanvasGame/TextStage: ");
			int stars = percent >= 70 ? 3 : percent >= 60 ? 2 : percent >= 50 ? 1 : 0;
			string popup = "CanvasPopupGameEndImageMode(Clone)/UnitStar";
			if (stars > 0) Assert.Contains(popup + stars + "/ImageStar" + stars + "/Icon: star", o);
			if (stars < 3) Assert.DoesNotContain(popup + (stars + 1) + "/", o);
			Assert.Equal(stars == 3, o.Contains("reward_type=brickart"));
			Assert.Contains("CanvasPopupGameEndImageMode(Clone)/ButtonNext" + (stars > 0 ? "\n" : " (disabled)"), o);
			Assert.Equal(0, Last(o.Substring(cut), "CanvasGame/TextStage: "));
			Assert.Contains("CanvasGame/TextMaxStage: 1 / 3", o.Substring(cut));

			string map = HostRun.Play(data, "wait 3", "click ui_main/ButtonStartBrickArt", "wait 1", "screen", "buttons");
			string button = "CanvasBrickArtMap(Clone)/Scroll View/Viewport/Content/ButtonStage(Clone)";
			Assert.Equal(stars, Regex.Matches(map, Regex.Escape(button) + "0/ImageStar[123]/Icon: star").Count);
			Assert.Contains(button + "1" + (stars > 0 ? "\n" : " (disabled)"), map);
		}

		// The last picture (300, reached here by the tester's stage field) keeps its stars: saving asked for a next picture.
		[Fact]
		public void BrickArtLastPictureKeepsItsStars()
		{
			string o = HostRun.Play(HostRun.NewData(), Cmds(ToMain, "click ui_main/ButtonStartBrickArt", "wait 1",
				"click CanvasBrickArtMap/Scroll View/Viewport/Content/ButtonStage(Clone)0", "wait 3", EasyBoard,
				"set CanvasSettingChange/Panel/InputField_stage 300", Round, Round, Round, "wait 30", "screen", "buttons",
				"click CanvasPopupGameEndImageMode/ButtonMain", "background", "foreground", "wait 2", "click ui_main/ButtonStartBrickArt", "wait 1", "screen"));
			Assert.Contains("CanvasPopupGameEndImageMode(Clone)/TextStage: Stage 300", o);
			Assert.True(Last(o, "CanvasGame/TextStage: ") >= 70);
			Assert.Contains("CanvasPopupGameEndImageMode(Clone)/UnitStar1/ImageStar1/Icon: star", o);
			Assert.Contains("CanvasPopupGameEndImageMode(Clone)/ButtonNext (disabled)", o);
			Assert.Contains("ButtonStage(Clone)299/ImageStar1/Icon: star", o);
		}

		// Challenge: its own map and scene; with the preset durations off the panel's apply; Next goes on to picture 2.
		[Fact]
		public void ChallengeNextGoesOnToTheNextPicture()
		{
			string o = HostRun.Play(HostRun.NewData(), Cmds(ToMain, "click ui_main/ButtonStartChallenge", "wait 1",
				"click CanvasChallengeMap/Scroll View/Viewport/Content/ButtonStage(Clone)0", "wait 3", "screen",
				"show CanvasSettingChange", "click CanvasSettingChange/Panel/Toggle_EnablePresetDuration",
				EasyBoard, Round, Round, Round, "wait 30", "screen",
				"click CanvasPopupGameEndImageMode/ButtonNext", "background", "foreground", "wait 2", "screen"));
			Assert.Contains("[scene playchallenge]", o);
			Assert.Contains("CanvasGame/TextBalls: 33", o);
			Assert.Contains("bricks: " + string.Join(" ", Enumerable.Repeat("5", 8)), o);
			int cut = o.IndexOf("click CanvasPopupGameEndImageMode/ButtonNext");
			Assert.True(Last(o.Substring(0, cut), "CanvasGame/TextStage: ") >= 50);
			Assert.Matches("stage_beg [^\n]* id=1, [^\n]*category=challenge", o.Substring(cut));
			Assert.Contains("CanvasGame/TextMaxStage: 1 / 3", o.Substring(cut));
		}
	}
}

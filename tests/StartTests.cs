using Xunit;

namespace Tests
{
	public class StartTests
	{
		// The start: a new profile goes from the splash bar to the tutorial stage; once its first
		// shot is played, the next start (profile kept) goes to main.
		[Fact]
		public void NewProfileStartsTheTutorialThenMain()
		{
			string data = HostRun.NewData();
			string first = HostRun.Play(data, "wait 3", "screen", "click CanvasPopupGameBeginStage/ButtonStart", "wait 1", "drag 540 600 400 1200", "wait 10");
			Assert.Contains("Canvas/Slider = 0", first);
			Assert.Contains("[scene playstage]", first);
			Assert.Contains("ReportProgress ACHIEVEMENT_ID_TUTORIAL 100", first);
			string second = HostRun.Play(data, "wait 3", "screen");
			Assert.Contains("[scene main]", second);
			Assert.DoesNotContain("[scene playstage]", second);
			Assert.Contains("ui_main/TextCoin: 1,000", second);
		}

		// The data the start reads: the stage table's ball count, the stage map, the English texts.
		[Fact]
		public void StageOneReadsItsTableMapAndTexts()
		{
			string output = HostRun.Play(HostRun.NewData(), "wait 3", "screen");
			Assert.Contains("CanvasGame/TextBalls: 5", output);
			Assert.Contains("CanvasPopupGameBeginStage(Clone)/TextStage: Stage 1", output);
			Assert.Contains("CanvasPopupGameBeginStage(Clone)/TextMission: x 7", output);
			Assert.Contains("TextMissionTitle: Break all the bricks!", output);
		}
	}
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	public class PvpTests
	{
		// A profile past the tutorial, with the shipped pvp values (mode 0, 10 s waiting).
		static string MainProfile()
		{
			return Config(HostRun.PastTutorial(), 0, 10);
		}

		// The local config (the code's first source): the shipped pvp values with the given mode and waiting time, and only
		// map abb_0001 (on the other two a corner brick can outlast the volleys below; then only the 120 s wall-clock
		// timeout would end the match).
		static string Config(string data, int mode, int waiting)
		{
			File.WriteAllText(Path.Combine(data, "config.yaml"), "repository: [{location: ingame, min: 1, max: 1}]\n"
				+ "pvp: {mode: " + mode + ", match_prob: 0.5, rematch_max: 3, rematch_prob: 0.5, waiting_time: " + waiting + "}\n");
			return data;
		}

		// Enter PVP, optionally let wall-clock seconds pass, then shoot volleys at seven angles until the match is long over.
		static string[] Match(params string[] atStart)
		{
			var c = new List<string> { "wait 4", "click ui_main/ButtonStartPvp", "frames 2", "buttons", "wait 5" };
			c.AddRange(atStart);
			c.Add("screen");
			foreach (string to in Enumerable.Repeat(new[] { "100 1300", "980 1300", "300 1000", "780 1000", "540 1000", "200 1150", "880 1150" }, 8).SelectMany(a => a)) {
				c.Add("drag 540 1500 " + to); c.Add("wait 6");
			}
			c.Add("screen");
			return c.ToArray();
		}

		// Waiting popup, match against the desktop opponent with both scores and the timer, the result with its
		// reason and tally, the log and profile uploaded, then rematch and leave.
		[Fact]
		public void MatchAgainstTheDesktopOpponentEndsWithResultAndUpload()
		{
			string data = MainProfile();
			string o = HostRun.Play(data, Match("sleep 2").Concat(new[] { "click CanvasPopupGameEndPVP/ButtonRematch", "wait 5", "screen",
				"click CanvasGame/ButtonPause", "click CanvasPauseDialog/ButtonMain", "wait 3", "screen" }).ToArray());
			Assert.Contains("CanvasPopupWaitingPVP(Clone)/ButtonClose", o);
			Assert.Contains("InfoOpponent/TextName: FakeOpp...", o);
			Assert.Matches(@"InfoSelf/TextScore: \d+/\d+", o);
			Assert.Contains("CanvasGame/ScoreTimer = 0.9", o);
			Assert.Matches(@"TextResult: (You Win!|You Lose|Draw)\s+\S+TextWins: \d : \d", o);
			Assert.Matches(@"InfoSelf/TextScore: (All Clear|DIE)", o);
			Assert.Contains("[AWS] saved abb_pvp_logs/", o);
			Assert.Contains("[AWS] saved abb_pvp_profile/", o);
			string rematch = o.Substring(o.IndexOf("click CanvasPopupGameEndPVP/ButtonRematch"));
			Assert.Contains("InfoSelf/TextScore: 0/", rematch);
			Assert.Equal("[scene main]", rematch.Split('\n').Last(l => l.StartsWith("[scene")).Trim());
		}

		// With pvp mode 1 in the player's local config, the waiting time (0 s) starts the PVE path, which replays
		// the match that the first start uploaded, as the player whose profile it uploaded.
		[Fact]
		public void PveReplaysTheMatchAnEarlierGameUploaded()
		{
			string data = MainProfile();
			string first = HostRun.Play(data, Match("sleep 6").Concat(new[] { "click CanvasPopupGameEndPVP/ButtonClose", "wait 3" }).ToArray());
			Assert.Contains("[AWS] saved abb_pvp_logs/", first);
			Config(data, 1, 0);
			string o = HostRun.Play(data, "wait 4", "click ui_main/ButtonStartPvp", "wait 4", "screen", "wait 12", "screen");
			Assert.Contains("OpponentProxyFake CleanUp", o);
			Assert.Contains("Lambda ABBProfileListGet", o.Substring(o.IndexOf("OpponentProxyFake CleanUp")));
			Assert.Contains("InfoOpponent/TextName: FakePla...", o);
			Assert.Matches(@"InfoOpponent/TextScore: 0/\d+", o);
			Assert.Matches(@"TextResult: (You Win!|You Lose)[\s\S]+InfoOpponent/TextScore: (All Clear|DIE)", o);
		}

		// The PVE replay's error path: with no match log on the server yet, the log download fails and the waiting popup says the
		// opponent has left instead of starting the replay.
		[Fact]
		public void PveWithNoUploadedLogReportsTheOpponentLeft()
		{
			string data = Config(MainProfile(), 1, 0);
			string o = HostRun.Play(data, "wait 4", "click ui_main/ButtonStartPvp", "wait 3", "screen");
			Assert.Contains("CanvasPopupWaitingPVP(Clone)/TextMatch: Your opponent has left.", o);
			Assert.DoesNotContain("PVPGameABB::StartMatch", o);
		}
	}
}

using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	// The profile, the main menu, the texts, the pause menu and the analytics, from the start.
	public class MainMenuTests
	{
		const string Shoot = "drag 540 1500 400 800";
		static readonly string[] Tutorial = { "wait 3", "click CanvasPopupGameBeginStage/ButtonStart", Shoot, "wait 6", "screen" };

		static string[] Shown(string output, string path)
		{
			return Regex.Matches(output, Regex.Escape(path) + ": (.*)").Cast<Match>().Select(m => m.Groups[1].Value.Trim()).ToArray();
		}

		// A new profile has 1000 coins and 5 hearts (the tutorial stage takes one); coins, hearts and the
		// tutorial flag are saved on change (bbb.dt, encrypted) and read back at the next start.
		[Fact]
		public void ProfileIsSavedOnChangeAndReadBackAtTheNextStart()
		{
			string data = HostRun.NewData();
			Assert.Contains("CanvasGame/TextCoin: 1,000", HostRun.Play(data, Tutorial));
			Assert.True(File.Exists(Path.Combine(data, "bbb.dt")));
			string second = HostRun.Play(data, "wait 4", "screen", "click ui_main/ButtonGift", "wait 10", "screen");
			Assert.Contains("ui_main/TextCoin: 1,000", second);
			Assert.Contains("ui_main/TextHeart: 4", second);
			Assert.Matches(@"ui_main/TextGiftTimeRemain: (30:00|29:5\d)", second);
			string coins = Shown(second, "ui_main/TextCoin").Last();
			Assert.True(int.Parse(coins.Replace(",", "")) > 1000, coins);
			string third = HostRun.Play(data, "wait 4", "screen");
			Assert.Contains("ui_main/TextCoin: " + coins, third);
			Assert.Contains("ui_main/TextHeart: 4", third);
		}

		// Coins, hearts and the heart timer (refreshed each second); a button opens its dialog, the back key
		// closes it, the next back opens the exit popup, whose confirm saves and quits.
		[Fact]
		public void MainMenuShowsTheProfileAndBackOpensTheExitPopup()
		{
			string output = HostRun.Play(HostRun.PastTutorial(), "wait 4", "screen", "sleep 2.5", "screen", "click ui_main/ButtonCredit", "wait 1", "screen",
				"back", "wait 1", "back", "wait 1", "screen", "click CanvasPopupExit/ButtonOk");
			Assert.Contains("ui_main/TextCoin: 1,000", output);
			Assert.Contains("ui_main/TextHeart: 4", output);
			string[] timer = Shown(output, "ui_main/TextHeartTimeRemain");
			Assert.NotEqual(timer[0], timer[1]);
			Assert.Contains("CanvasCreditDialog(Clone)/TextCredit", output);
			Assert.Contains("CanvasPopupExit(Clone)/TextTitle: ", output);
			Assert.EndsWith("[APP] Quit", output.Trim());
		}

		// The skip button is locked below stage 20; at a best of 20 (the admin field, then one shot) it costs 2 coins and starts at stage 10.
		[Fact]
		public void SkipUnlocksAtStage20AndCostsATenthOfTheBest()
		{
			string output = HostRun.Play(HostRun.PastTutorial(), "wait 4", "screen", "click ui_main/ButtonSkipStart", "click ui_main/ButtonStart", "wait 4",
				"show CanvasSettingChange", "set CanvasSettingChange/Panel/InputField_stage 19", Shoot, "wait 8",
				"click CanvasGame/ButtonPause", "click CanvasPauseDialog/ButtonSave", "wait 12", "screen", "click ui_main/ButtonSkipStart", "wait 4", "screen");
			Assert.Contains("ui_main/ButtonSkipStart/TextCoinNeedSkip: Stage 20", output);
			Assert.Contains("disabled: ui_main/ButtonSkipStart", output);
			Assert.Contains("ui_main/ButtonSkipStart/TextCoinNeedSkip: -2", output);
			Assert.Contains("ui_main/ButtonSkipStart/TextStageToSkip: 10", output);
			Assert.Contains("CanvasGame/TextStage: 10", output);
			int coins = int.Parse(Shown(output, "ui_main/TextCoin").Last().Replace(",", ""));  // the stage-19 shot may pick up coins
			Assert.Contains("CanvasGame/TextCoin: " + (coins - 2).ToString("n0", System.Globalization.CultureInfo.InvariantCulture), output);
		}

		// The system language picks language/lang_<code>; one with no file falls back to lang_us; the language buttons reload main.
		[Fact]
		public void TextsFollowTheSystemLanguageAndFallBackToUs()
		{
			string data = HostRun.PastTutorial();
			string korean = HostRun.PlayWith(data, "--lang Korean", "wait 4", "screen", "show CanvasSettingChange", "click CanvasSettingChange/ButtonLangJp", "wait 5", "screen");
			Assert.Contains("ui_main/ImageTitle/TextLang: 벽돌깨기", korean);
			Assert.Contains("ui_main/ImageTitle/TextLang: ブロック崩し", korean);
			string french = HostRun.PlayWith(data, "--lang French", "wait 4", "screen");
			Assert.Contains("ui_main/ImageTitle/TextLang: Brick Breaker", french);
			Assert.Contains("ui_main/ButtonStart/Text: Classic", french);
		}

		// Back opens the pause menu; its toggles are saved; resume waits for the interstitial, whose loading
		// overlay times out (no ad on the desktop), and leaving the app later does not end it again or close the next pause
		// menu; main leaves the stage; the next start's pause menu shows the toggles.
		[Fact]
		public void PauseMenuResumesAfterTheInterstitialAndKeepsTheToggles()
		{
			string data = HostRun.NewData();
			string first = HostRun.Play(data, Tutorial.Concat(new[] { "back", "click CanvasPauseDialog/ButtonSoundBgm", "click CanvasPauseDialog/ButtonSound",
				"screen", "click CanvasPauseDialog/ButtonResume", "wait 6", "click CanvasGame/ButtonPause", "background", "foreground",
				"click CanvasPauseDialog/ButtonMain", "wait 10", "screen" }).ToArray());
			Assert.Contains("CanvasPauseDialog(Clone)/ButtonSoundBgm/Icon: music off", first);
			Assert.Contains("CanvasPauseDialog(Clone)/ButtonSound/Icon: sound off", first);
			Assert.Contains("trackTimedEventBegin req_interstitial {ad_info=stage_pause}", first);
			Assert.Contains("timeoutFire", first);
			Assert.Contains("result=NOADS}", first);
			Assert.DoesNotContain("result=COMPLETE", first);
			Assert.Contains("result=abandon", first);
			Assert.Contains("[scene main]", first.Substring(first.LastIndexOf("click CanvasPauseDialog/ButtonMain")));
			string second = HostRun.Play(data, "wait 4", "click ui_main/ButtonStart", "wait 4", "click CanvasGame/ButtonPause", "screen");
			Assert.Contains("CanvasPauseDialog(Clone)/ButtonSoundBgm/Icon: music off", second);
		}

		// With no network the resume's interstitial shows the toast (the desktop's overlay), gone 1.5 s later.
		[Fact]
		public void ToastShowsOnTheDesktopAndGoes()
		{
			string output = HostRun.PlayWith(HostRun.NewData(), "--offline", Tutorial.Concat(new[] { "click CanvasGame/ButtonPause", "click CanvasPauseDialog/ButtonResume",
				"screen", "wait 2", "screen" }).ToArray());
			int last = output.LastIndexOf("[scene");
			Assert.Contains("CanvasToast(Clone)/Text: No Ads now. Try again later.", output.Substring(0, last));
			Assert.DoesNotContain("CanvasToast", output.Substring(last));
		}

		// Each Sway call reaches the stand-in with its event and parameters and is logged; app_start says
		// "first" only on the first start.
		[Fact]
		public void AnalyticsEventsReachTheStandInWithTheirParameters()
		{
			string data = HostRun.NewData();
			Assert.Contains("[Sway] trackEvent app_start {first=1, postback=1, ver=1.7}", HostRun.Play(data, Tutorial));
			string second = HostRun.Play(data, "wait 4", "click ui_main/ButtonCredit");
			Assert.Contains("[Sway] trackEvent app_start {postback=1, ver=1.7}", second);
			Assert.Matches(@"\[Sway\] trackEvent button_click \{ver=1\.7, user_id=\w+, .*cash1=1000, .*button_name=credit\}", second);
		}
	}
}

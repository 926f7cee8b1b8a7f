using System.IO;
using Xunit;

namespace Tests
{
	// Map tools, map builder dialogs, tuning/admin panels, test components.
	public class ToolsTests
	{
		// A map of 3 bricks on its first row; extraRow (one row more) goes on top of the kind layer.
		static string Map(int rows, string extraRow = "")
		{
			string kind = extraRow + "  - [1, 0, 1, 0, 1, 0, 0]\n", prop = "  - [1, 1, 1, 1, 1, 1, 1]\n";
			for (int i = 1; i < rows; i++) { kind += "  - [0, 0, 0, 0, 0, 0, 0]\n"; prop += "  - [1, 1, 1, 1, 1, 1, 1]\n"; }
			return "ver: 1\nsize: {x: 7, y: " + rows + "}\nlayers:\n- name: kind\n  map:\n" + kind + "- name: property\n  map:\n" + prop;
		}

		// No local config: the remote address fails and the built-in config is used (it has no map 21);
		// the legacy converter skips the stages it has no map for; a local config.yaml is read first: its maps validate
		// (21 good, 22 too wide, 23 with a short row checked to its end) and the stage comes from it.
		[Fact]
		public void MapConfigChainValidatorAndConverter()
		{
			string bare = HostRun.NewData();
			string o = HostRun.PlayWith(bare, "--scene test", "frames 2");
			Assert.Contains("Read local config fail", o);
			Assert.Contains("Cannot resolve destination host", o);
			Assert.Contains("[MV] MAP[21] Loading TEST: <color=red>FAIL</color>", o);
			Assert.Contains("- [1, 1, 2, 1, 3, 1, 1]", File.ReadAllText(Path.Combine(bare, "abb_0001.yaml")));
			Assert.DoesNotContain("[ERR]", o);

			string data = HostRun.NewData();
			Directory.CreateDirectory(Path.Combine(data, "maps"));
			File.WriteAllText(Path.Combine(data, "config.yaml"), "repository:\n- location: local\n  path: maps\n  min: 21\n  max: 23\n");
			File.WriteAllText(Path.Combine(data, "maps", "abb_0021.yaml"), Map(2));
			File.WriteAllText(Path.Combine(data, "maps", "abb_0022.yaml"), Map(2, "  - [1, 1, 1, 1, 1, 1, 1, 1]\n"));
			File.WriteAllText(Path.Combine(data, "maps", "abb_0023.yaml"), Map(2, "  - [1, 1, 1]\n"));
			File.WriteAllText(Path.Combine(data, "maps", "stage_0001.yaml"), Map(2));
			o = HostRun.PlayWith(data, "--scene test", "frames 2");
			Assert.DoesNotContain("Read local config fail", o);
			Assert.Contains("[MV] MAP[21] TEST Result:<color=green>SUCCESS</color>", o);
			Assert.Contains("[MV] MAP[22] SizeFit Layer[kind] <color=red>FAIL</color>", o);
			Assert.Contains("[MV] MAP[22] TEST Result:<color=red>FAIL</color>", o);
			Assert.Contains("[MV] MAP[23] TEST Result:", o);
			Assert.Contains("CanvasPopupGameBeginStage(Clone)/TextMission: x 3", HostRun.Play(data, "wait 3", "screen"));
		}

		// The size and durability dialogs fall back per field on bad input; leaving asks first, and only OK goes to main.
		[Fact]
		public void MapBuilderDialogsAndConfirmedExit()
		{
			string o = HostRun.PlayWith(HostRun.NewData(), "--scene mapbuilder",
				"click ui_mapbuilder/ButtonMapSize", "set DialogSetMapSize/InputX abc", "set DialogSetMapSize/InputY 5", "click DialogSetMapSize/ButtonOk",
				"click ui_mapbuilder/ButtonDuration", "set DialogSetDuration/InputDuration 1e3", "click DialogSetDuration/ButtonOk",
				"click ui_mapbuilder/ButtonDuration", "set DialogSetDuration/InputDuration 250", "click DialogSetDuration/ButtonOk",
				"click ui_mapbuilder/ButtonMain", "screen", "click DialogPopupConfirm/ButtonCancel", "screen",
				"click ui_mapbuilder/ButtonMain", "click DialogPopupConfirm/ButtonOk", "wait 1", "screen");
			Assert.Contains("mapbuilder: map size 11 x 5", o);
			Assert.Contains("mapbuilder: brick duration 100", o);
			Assert.Contains("mapbuilder: brick duration 250", o);
			Assert.Contains("DialogPopupConfirm(Clone)/TextResult: Go to Main? \\n you lost all changes.", o);
			int cancel = o.IndexOf("click DialogPopupConfirm/ButtonCancel"), ok = o.IndexOf("click DialogPopupConfirm/ButtonOk");
			Assert.Contains("[scene mapbuilder]", o.Substring(cancel, ok - cancel));
			Assert.Contains("[scene main]", o.Substring(ok));
		}

		// 99 balls panel: fields restart the board and change speed and odds; LTY moves the board up, not sideways.
		[Fact]
		public void TuningPanelRestartsTheBoard()
		{
			string o = HostRun.Play(HostRun.PastTutorial(), "wait 3", "click ui_main/ButtonStart99Balls", "wait 2", "show CanvasSettingChange",
				"set InputField_LTY 3", "set InputField_genBrick_dur_inline 20", "set InputField_minV 20", "set InputField_itemBounce 0.5",
				"set InputField_balls 50", "wait 4", "screen");
			string after = o.Substring(o.LastIndexOf("[scene play99balls]"));
			Assert.Contains("bricks: 20 20 20", after);
			Assert.Contains("CanvasGame/TextBalls: 50", after);
			Assert.Contains("InputField_LTY/Placeholder: 3", after);
			Assert.Contains("InputField_LTX/Placeholder: -4.5", after);
			Assert.Contains("InputField_minV/Placeholder: 20", after);
			Assert.Contains("InputField_itemBounce/Placeholder: 0.5", after);
		}

		// Admin and language panels: grants in 99 balls show on main at the next start (stars fill the stage map's reward bar);
		// a language button reloads main in that language.
		[Fact]
		public void AdminGrantsAndLanguageButtons()
		{
			string data = HostRun.PastTutorial();
			HostRun.Play(data, "wait 3", "click ui_main/ButtonStart99Balls", "wait 2", "show CanvasSettingChange",
				"click CanvasSettingChange/Button_ADMINGETSTAR", "click CanvasSettingChange/Button_ADMINCOIN", "click CanvasSettingChange/Button_ADMINGETHEART");
			string o = HostRun.Play(data, "wait 3", "screen", "click ui_main/ButtonStartStage", "wait 2", "screen", "buttons",
				"click CanvasStageMap/ButtonClose", "show CanvasSettingChange", "click CanvasSettingChange/ButtonLangKr", "wait 1", "screen");
			Assert.Contains("ui_main/TextCoin: 1,100", o);
			Assert.Contains("ui_main/TextHeart: 9", o);  // the tutorial spent one of 5; the admin button adds 5
			Assert.Contains("CanvasStageMap(Clone)/Slider = 1", o);
			Assert.Contains("CanvasStageMap(Clone)/RewardCoinContainer/ButtonReward\n", o.Replace("\r", ""));
			Assert.Contains("ui_main/ButtonStart/Text: 클래식", o);
		}

		// The test scene's components: the PVP log, a looked-up string, the four save files, the analytics demo, the camera pan.
		[Fact]
		public void TestSceneComponentsRun()
		{
			string data = HostRun.NewData();
			string o = HostRun.PlayWith(data, "--scene test", "gui Track Revenue Event", "drag 540 960 740 960 1", "pos Main Camera", "wait 5");
			Assert.Contains("[LOG] Clear all bricks to double your score!", o);
			Assert.Contains("64 save time:", o);
			foreach (string f in new[] { "int.txt", "XOR.txt", "bf.txt", "64.txt" }) Assert.True(File.Exists(Path.Combine(data, f)), f);
			Assert.Contains("[Sway] trackEvent iap {product=daily_30, revenue=14.99}", o);
			Assert.Matches(@"Main Camera at \([1-9][\d.]*, 0\.0, -10\.0\)", o);
			Assert.Contains("[AWS] saved abb_pvp_logs/", o);
			Assert.Contains("log upload completed", o);
		}
	}
}

// The start: `dotnet run --project host [-- --data DIR] [--lang Korean] [--scene NAME] [--offline]` (data: or env HOST_DATA, default the host's output
// folder /data; lang: the system language, a UnityEngine.SystemLanguage name; scene: the first scene, as the editor plays the open one,
// e.g. "test" (the tools and test components) or "mapbuilder").
// Commands on standard input, one a line; each prints its result and the game's new log lines:
//   click <path>            press the Button (runs its OnClick entries) or flip the Toggle at <path>, if active and interactable
//   set <path> <text>       type <text> into the InputField at <path> and end the edit
//   drag x1 y1 x2 y2 [b]    screen pixels: mouse down at 1, move over 6 frames, release at 2 (aim and shoot); b 1: the right button
//   back                    the back key (KeyCode.Escape) for one frame
//   wait <seconds>          run that much game time (60 frames a second);  frames <n>: run n frames
//   sleep <seconds>         the same, paced by the wall clock (the code's DateTime timers: PVP match, hearts, gift)
//   screen                  texts of the active UI objects by path, sliders, brick labels;  buttons: active buttons
//   show <path>             activate an object (the editor's checkbox; e.g. CanvasSettingChange)
//   background / foreground the app leaves to another one (an ad, a web page) and comes back (OnApplicationPause)
//   gui <label>             press the OnGUI button with that label;  pos <path>: the object's position
//   log                     only the new log lines;  quit
// A <path> is an object path as GameObject.Find takes it ("ui_main/ButtonStart"); a dialog may omit "(Clone)".
using System;
using System.IO;

namespace Host
{
	static class Program
	{
		static int Main(string[] args)
		{
			string data = null, scene = "firstloader";
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--data") data = args[i + 1];
				if (args[i] == "--scene") scene = args[i + 1];
				if (args[i] == "--lang") UnityEngine.EngineHost.SystemLanguage = (UnityEngine.SystemLanguage)Enum.Parse(typeof(UnityEngine.SystemLanguage), args[i + 1]);
			}
			if (Array.IndexOf(args, "--offline") >= 0) Environment.SetEnvironmentVariable("HOST_OFFLINE", "1");  // a device with no network
			TextWriter stdout = Console.Out;
			UnityEngine.EngineHost.EchoToConsole = false;  // the log reaches the player through Run's output
			var game = new Game();
			game.Boot(data, scene);
			stdout.Write(game.NewLog());
			stdout.Write(game.Screen());
			string line;
			while ((line = Console.In.ReadLine()) != null) {
				string output = game.Run(line);
				stdout.Write(output);
				stdout.Flush();
				if (line.Trim() == "quit" || output.Contains("[APP] Quit")) break;  // the player closed it, or the game quit
			}
			return 0;
		}
	}
}

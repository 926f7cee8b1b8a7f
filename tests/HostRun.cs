// Runs the game from its start (host/) in its own process, as a player would: commands on standard input,
// the printed screen and log as the result. Each test gets a new profile folder unless it hands one on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
	public static class HostRun
	{
		public static string NewData()
		{
			string dir = Path.Combine(Path.GetTempPath(), "bbb-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		// A profile whose first start played the tutorial stage's first shot (it ends the tutorial), so it starts in main;
		// `first`: commands typed before that shot.
		public static string PastTutorial(params string[] first)
		{
			string data = NewData();
			Play(data, new[] { "wait 3" }.Concat(first).Concat(new[] { "click CanvasPopupGameBeginStage/ButtonStart", "wait 1", "drag 540 600 400 1200", "wait 10" }).ToArray());
			return data;
		}

		// Starts the host on the profile folder `data`, types the commands, and returns all it printed.
		public static string Play(string data, params string[] commands)
		{
			return PlayWith(data, "", commands);
		}

		public static string PlayWith(string data, string args, params string[] commands)
		{
			var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --data \"" + data + "\" " + args) {
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
			};
			using (var p = Process.Start(psi)) {
				var err = p.StandardError.ReadToEndAsync();
				var output = p.StandardOutput.ReadToEndAsync();
				foreach (string c in commands) p.StandardInput.WriteLine(c);
				p.StandardInput.WriteLine("quit");
				p.StandardInput.Close();
				if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException("host did not finish:\n" + output.Result); }
				return output.Result + err.Result;
			}
		}
	}
}

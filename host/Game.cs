// The host's game: boots the engine stand-in like Unity does and plays the player's part, one command at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public class Game
	{
		/// <summary>
		/// Index into EngineHost.Log of the first line not yet reported; NewLog moves it forward,
		/// so each log line is printed once whether it appeared during Boot or during a command.
		/// </summary>
		int logSeen;

		// host/ (where it was built from); its data/ folder is the default persistentDataPath.
		static string HostDir {
			get {
				// Reads the assembly metadata entry keyed "HostDir"; if that entry is missing or
				// names a folder that does not exist, the output folder is used instead.
				var m = typeof(Game).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
					.Cast<System.Reflection.AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "HostDir");
				return m != null && Directory.Exists(m.Value) ? m.Value : AppContext.BaseDirectory;
			}
		}

		// Unity's start: the stand-in's paths and platform, the BeforeSceneLoad methods, then the first scene.
		public void Boot(string dataDir = null, string firstScene = "firstloader")
		{
			// Precedence: the explicit argument, then the HOST_DATA variable, then HostDir/data;
			// CreateDirectory does nothing when the folder already exists.
			dataDir = dataDir ?? Environment.GetEnvironmentVariable("HOST_DATA") ?? Path.Combine(HostDir, "data");
			Directory.CreateDirectory(dataDir);
			EngineHost.Init(dataDir, Path.Combine(AppContext.BaseDirectory, "Resources"));
			Scenes.Reset();
			EngineHost.SceneBuilder = Scenes.Build;
			// A desktop with a network (HOST_OFFLINE=1: none); the servers behind it are the stand-ins'.
			EngineHost.InternetReachability = Environment.GetEnvironmentVariable("HOST_OFFLINE") == "1"
				? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
			// The order follows Unity's start: the first scene is named, then the BeforeSceneLoad
			// methods run, then the director is set up, and only then is the scene loaded.
			EngineHost.SetFirstScene(firstScene);
			EngineHost.RunBeforeSceneLoad(typeof(GameDirector).Assembly);
			// Setting up the director depends on GameDirector.Instance being set once the
			// BeforeSceneLoad methods have run.
			if (GameDirector.Instance != null) Scenes.SetUpDirector();  // none in the "test" scene
			EngineHost.LoadFirstScene(firstScene);
			// One frame runs so the loaded scene has been updated before the first command
			// arrives.
			EngineHost.RunFrames(1);
		}

		public string Run(string line)
		{
			var o = new StringBuilder();
			// Splits on the first run of spaces into at most two parts: "set ui/Name Bob Lee"
			// gives the command "set" and the rest "ui/Name Bob Lee".
			string[] a = (line ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			// Only the command word is lowercased, so object paths in the rest keep their case.
			string cmd = a.Length > 0 ? a[0].ToLowerInvariant() : "";
			string rest = a.Length > 1 ? a[1].Trim() : "";
			try {
				switch (cmd) {
				// A blank line, or a lone "#" as the first word, does nothing but still returns
				// any new log lines.
				case "": case "#": break;
				case "click": o.AppendLine(Click(rest)); EngineHost.RunFrames(1); break;
				case "set": {
					// The path runs up to the first space, and the text is everything after it,
					// spaces included; with no space the text is empty, which clears the field.
					int sp = rest.IndexOf(' ');
					o.AppendLine(Set(sp < 0 ? rest : rest.Substring(0, sp), sp < 0 ? "" : rest.Substring(sp + 1)));
					EngineHost.RunFrames(1);
					break;
				}
				case "show": {
					GameObject go = Find(rest);
					if (go == null) o.AppendLine("no object " + rest); else { go.SetActive(true); o.AppendLine("show " + rest); EngineHost.RunFrames(1); }
					break;
				}
				case "drag": {
					// Parsed with the invariant culture, so "12.5" reads the same in every locale;
					// fewer than four numbers throws, and the catch below turns that into an error
					// line.
					float[] v = rest.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
					// An optional fifth number picks the mouse button for the drag; it is reset to
					// 0 afterwards so later commands use the left button.
					EngineHost.MouseButton = v.Length > 4 ? (int)v[4] : 0;
					Drag(new Vector3(v[0], v[1]), new Vector3(v[2], v[3]));
					EngineHost.MouseButton = 0;
					break;
				}
				case "back": EngineHost.PressKey(KeyCode.Escape); EngineHost.RunFrames(1); break;
				case "background": EngineHost.ApplicationPause(true); EngineHost.RunFrames(1); break;
				case "foreground": EngineHost.ApplicationPause(false); EngineHost.RunFrames(1); break;
				// wait advances game time through RunSeconds, while sleep below paces frames by
				// the real clock.
				case "wait": EngineHost.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "frames": EngineHost.RunFrames(int.Parse(rest)); break;
				case "sleep": Sleep(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "screen": o.Append(Screen()); break;
				case "buttons": o.Append(Buttons()); break;
				case "gui": GUI.PressOnce(rest); EngineHost.RunFrames(1); break;
				case "pos": { GameObject go = Find(rest); o.AppendLine(go == null ? "no object " + rest : rest + " at " + go.transform.position); break; }
				// log and quit do nothing here; the new log lines are appended after the switch
				// anyway, and Program's loop is what stops on quit.
				case "log": break;
				case "quit": break;
				default: o.AppendLine("unknown command: " + cmd); break;
				}
			} catch (Exception e) {
				// A parse failure or an exception thrown by game code called through a click
				// becomes a single error line, and the log is still appended below.
				o.AppendLine("error: " + e.GetType().Name + ": " + e.Message);
			}
			o.Append(NewLog());
			return o.ToString();
		}

		public string NewLog()
		{
			var o = new StringBuilder();
			List<string> log = EngineHost.Log;
			// Appends every entry from logSeen to the current end and leaves logSeen at Count, so
			// the next call starts at the first new line.
			for (; logSeen < log.Count; logSeen++) o.AppendLine(log[logSeen]);
			return o.ToString();
		}

		public string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

		// The texts of the active UI objects, by path; brick labels on one line.
		public string Screen()
		{
			// The output starts with a header line such as "[scene play]".
			var o = new StringBuilder("[scene " + Scene + "]\n");
			var board = new List<string>();
			foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>()) {
				if (t == null || !t.isActiveAndEnabled || string.IsNullOrEmpty(t.text)) continue;
				string p = PathOf(t.gameObject);
				// Texts under CanvasBrickDuration or CanvasItem are gathered onto a single
				// "bricks:" line; every other text is printed as "path: text", with newlines shown
				// as \n so each entry stays on one output line.
				if (p.StartsWith("CanvasBrickDuration/") || p.StartsWith("CanvasItem/")) board.Add(t.text);
				else o.Append(p).Append(": ").AppendLine(t.text.Replace("\n", "\\n"));
			}
			foreach (Slider s in UnityEngine.Object.FindObjectsOfType<Slider>())
				if (s != null && s.isActiveAndEnabled) o.Append(PathOf(s.gameObject)).Append(" = ").AppendLine(s.value.ToString("0.##", CultureInfo.InvariantCulture));
			if (board.Count > 0) o.Append("bricks: ").AppendLine(string.Join(" ", board));
			return o.ToString();
		}

		public string Buttons()
		{
			var o = new StringBuilder();
			// Lists only active Buttons, Toggles and InputFields, and adds " (disabled)" to those
			// that are not interactable.
			foreach (Selectable b in UnityEngine.Object.FindObjectsOfType<Selectable>())
				if (b != null && b.isActiveAndEnabled && (b is Button || b is Toggle || b is InputField))
					o.Append(PathOf(b.gameObject)).AppendLine(b.interactable ? "" : " (disabled)");
			return o.ToString();
		}

		public static string PathOf(GameObject go)
		{
			string p = go.name;
			// Prepends each parent's name: a Button under Panel under CanvasMain gives
			// "CanvasMain/Panel/Button", which is the form Find accepts.
			for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return p;
		}

		// An object by path: active ones as GameObject.Find sees them, else through the scene's roots
		// (inactive too); a dialog may be named without its "(Clone)".
		public static GameObject Find(string path)
		{
			GameObject go = GameObject.Find(path);
			if (go != null) return go;
			int i = path.IndexOf('/');
			string root = i < 0 ? path : path.Substring(0, i), rest = i < 0 ? "" : path.Substring(i + 1);
			// First fallback: "CanvasPopupExit/ButtonOk" splits into the root "CanvasPopupExit"
			// and the rest "ButtonOk", and the root is tried as an instantiated
			// "CanvasPopupExit(Clone)".
			go = GameObject.Find(root + "(Clone)");
			// Second fallback: roots recorded by Kit.Make, inactive ones included, which
			// GameObject.Find does not return.
			if (go == null) Kit.Roots.TryGetValue(root, out go);
			if (go == null) return null;
			if (rest == "") return go;
			// Transform.Find resolves the rest of the path beneath the root, whether or not those
			// children are active.
			Transform t = go.transform.Find(rest);
			return t == null ? null : t.gameObject;
		}

		string Click(string path)
		{
			GameObject go = Find(path);
			if (go == null) return "no object " + path;
			// A click on an object that is not active in the hierarchy is refused, as a player
			// could not press it.
			if (!go.activeInHierarchy) return "inactive: " + path;
			Toggle tg = go.GetComponent<Toggle>();
			// Toggle is checked before Button, so an object that carries both is flipped rather
			// than clicked.
			if (tg != null) {
				if (!tg.interactable) return "disabled: " + path;
				tg.isOn = !tg.isOn;
				return "toggle " + path + " " + tg.isOn;
			}
			Button b = go.GetComponent<Button>();
			if (b == null) return "not a button: " + path;
			if (!b.interactable) return "disabled: " + path;
			// Invoking onClick runs the listeners wired by Kit.Btn's AddPersistentCall.
			b.onClick.Invoke();
			return "click " + path;
		}

		string Set(string path, string text)
		{
			GameObject go = Find(path);
			InputField f = go == null ? null : go.GetComponent<InputField>();
			if (f == null) return "no input field " + path;
			f.text = text;
			Transform shown = go.transform.Find("Text");
			// The child "Text" is updated as well, because that is what screen reads.
			if (shown != null && shown.GetComponent<Text>() != null) shown.GetComponent<Text>().text = text;
			// onEndEdit is invoked last, after the text is in place, as when a player finishes
			// typing.
			f.onEndEdit.Invoke(text);
			return "set " + path + " " + text;
		}

		// Frames paced by the wall clock, for the code that times itself with DateTime (PVP match, hearts, gift).
		static void Sleep(float seconds)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (int n = 1; clock.Elapsed.TotalSeconds < seconds; n++) {
				EngineHost.Frame();
				// Frame n is due at n×1000/60 ms; at n=3 it is due at 50 ms, so if 40 ms have
				// passed the loop sleeps 10. When behind, it skips sleeping and runs frames back
				// to back to catch up; when seconds is 0 or less, no frame runs.
				int ahead = (int)(n * 1000 / 60.0 - clock.Elapsed.TotalMilliseconds);
				if (ahead > 0) System.Threading.Thread.Sleep(ahead);
			}
		}

		// Mouse down at a, a few frames of moving to b, a short hold, release at b.
		void Drag(Vector3 a, Vector3 b)
		{
			EngineHost.SetMouse(a, true);
			EngineHost.RunFrames(1);
			// Press at a, then six interpolated moves at 1/6 through 6/6 (the last one lands
			// exactly on b), two held frames, and the release at b: ten frames in all.
			const int steps = 6;
			for (int i = 1; i <= steps; i++) {
				EngineHost.SetMouse(Vector3.Lerp(a, b, (float)i / steps), true);
				EngineHost.RunFrames(1);
			}
			EngineHost.RunFrames(2);
			EngineHost.SetMouse(b, false);
			EngineHost.RunFrames(1);
		}
	}
}

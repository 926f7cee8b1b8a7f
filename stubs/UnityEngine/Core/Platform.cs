// Stand-in for UnityEngine (Unity engine): Application, Time, Input, Screen, SystemInfo, Debug and their enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum ThreadPriority { BelowNormal = 1, High = 4 }
	public enum ScreenOrientation { Portrait, PortraitUpsideDown }
	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
	public enum KeyCode { Escape = 27 }

	public static class Application
	{
		public static string persistentDataPath { get { return EngineHost.persistentDataPath; } }
		/// <summary>
		/// This stub always reports WindowsPlayer, whereas Unity returns the platform the player is
		/// actually running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static string version { get { return EngineHost.Version; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }
		public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		/// <summary>
		/// Unity opens the URL and Quit ends the player; in this stub both only append a line to
		/// the host log.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.Append("[APP] OpenURL " + url); }
		public static void Quit() { EngineHost.Append("[APP] Quit"); }
	}

	public static class SystemInfo
	{
		internal static string id;
		// Stable per persistentDataPath: a GUID kept in a file there.
		public static string deviceUniqueIdentifier {
			get {
				if (id != null) return id;
				string f = Path.Combine(EngineHost.persistentDataPath, "device_id");
				if (File.Exists(f)) return id = File.ReadAllText(f).Trim();
				id = Guid.NewGuid().ToString("N");
				if (EngineHost.persistentDataPath != "") File.WriteAllText(f, id);
				return id;
			}
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1080 by 1920, whereas Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	// Virtual time: 1/60 s per frame, FixedUpdate every fixedDeltaTime of scaled time.
	public static class Time
	{
		internal static double _time, _fixedTime, _unscaled;
		internal static float _dt = EngineHost.FrameTime;
		internal static bool _inFixed;
		internal static void Reset() { _time = _fixedTime = _unscaled = 0; _dt = EngineHost.FrameTime; _inFixed = false; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }

		public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _dt; } }
		public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
		public static float unscaledTime { get { return (float)_unscaled; } }
		public static float timeScale { get; set; } = 1f;
		internal static int frameCount;
	}

	// Fed by EngineHost.SetMouse / PressKey; the state holds for a whole frame.
	public static class Input
	{
		internal static Vector3 _mouse;
		internal static bool _button, _down, _up;
		internal static int _which;
		internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		internal static void Reset() { _mouse = Vector3.zero; _button = _down = _up = false; _which = 0; _keys.Clear(); }
		internal static void SetMouse(Vector3 pos, bool button) { _mouse = pos; _down = button && !_button; _up = !button && _button; _button = button; }

		public static Vector3 mousePosition { get { return _mouse; } }
		/// <summary>
		/// Only one button index (_which) is tracked at a time, whereas Unity reports each mouse
		/// button independently.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == _which && _button; }
		public static bool GetMouseButtonDown(int button) { return button == _which && _down; }
		public static bool GetMouseButtonUp(int button) { return button == _which && _up; }
		public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }
	}

	public static class Debug
	{
		/// <summary>
		/// Unity returns true in the editor and in development builds; this stub always returns
		/// false.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { EngineHost.Append("[LOG] " + Text(message)); }
		public static void LogWarning(object message) { EngineHost.Append("[WARN] " + Text(message)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { EngineHost.Append("[ERR] " + Text(message)); }
		public static void LogException(Exception exception) { LogError(exception); }
		static string Text(object o) { return o == null ? "Null" : o.ToString(); }
	}
}

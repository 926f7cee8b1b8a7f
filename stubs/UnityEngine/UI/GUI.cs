// Stand-in for UnityEngine.GUI (Unity engine, immediate-mode GUI): buttons the host can press, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly HashSet<string> pressed = new HashSet<string>();

		// Host hook: the next OnGUI call that draws a button with this label sees it clicked.
		public static void PressOnce(string label) { pressed.Add(label); }

		public static bool Button(Rect position, string text) { return pressed.Remove(text); }
	}
}

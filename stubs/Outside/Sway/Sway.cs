// Stand-in for the Sway analytics and push SDK (global class Sway): records every call in Sway.Calls and writes
// one "[Sway] ..." line per call to the log; nothing is sent and no notification is shown.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Sway
{
	public static readonly List<(string Name, object[] Args)> Calls = new List<(string Name, object[] Args)>();
	static Dictionary<string, string> pushSetting = new Dictionary<string, string>();

	static void Record(string name, params object[] args)
	{
		Calls.Add((name, args));
		Debug.Log("[Sway] " + name + " " + string.Join(" ", args.Select(Text)));
	}

	static string Text(object arg)
	{
		var map = arg as Dictionary<string, string>;
		if (map != null) return "{" + string.Join(", ", map.Select(kv => kv.Key + "=" + kv.Value)) + "}";
		return arg == null ? "null" : arg.ToString();
	}

	public static void setServerURL(string url) { Record("setServerURL", url); }
	public static void setGameLanguage(string language) { Record("setGameLanguage", language); }
	public static void setUserID(string userId) { Record("setUserID", userId); }
	public static void setSubUserID(string subUserId) { Record("setSubUserID", subUserId); }
	public static void setIAM(string iam) { Record("setIAM", iam); }
	public static bool checkIAM() { Record("checkIAM"); return false; }
	public static void disableAction(string action) { Record("disableAction", action); }
	public static void enableAction(string action) { Record("enableAction", action); }

	public static void trackEvent(string eventName, Dictionary<string, string> parameters) { Record("trackEvent", eventName, parameters); }
	public static void trackTimedEventBegin(string eventName, Dictionary<string, string> parameters, bool sendRootParams = true)
	{
		Record("trackTimedEventBegin", eventName, parameters, sendRootParams);
	}
	public static void trackTimedEventAppend(string eventName, Dictionary<string, string> parameters) { Record("trackTimedEventAppend", eventName, parameters); }
	public static void trackTimedEventEnd(string eventName, Dictionary<string, string> parameters) { Record("trackTimedEventEnd", eventName, parameters); }

	public static string getPushRegistrationId() { Record("getPushRegistrationId"); return ""; }
	public static string getPushSettingString() { Record("getPushSettingString"); return Text(pushSetting); }
	public static void setPushSetting(Dictionary<string, string> setting) { Record("setPushSetting", setting); pushSetting = new Dictionary<string, string>(setting); }
	public static void sendNotification(string type, string title, string message, string data, string imageUrl, int delaySeconds, int id, int badge)
	{
		Record("sendNotification", type, title, message, data, imageUrl, delaySeconds, id, badge);
	}
	public static void cancelNotification(int id) { Record("cancelNotification", id); }
	public static void cancelAllNotification() { Record("cancelAllNotification"); }
}

// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is shown; a later frame reports it watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId) { return true; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("[UnityAds] Show " + placementId);
			StandIns.Later.Run(() => {
				Debug.Log("[UnityAds] " + placementId + " " + ShowResult.Finished);
				if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
			});
		}
	}
}

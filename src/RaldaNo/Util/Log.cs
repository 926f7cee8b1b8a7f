using UnityEngine;

namespace RaldaNo.Util
{
	public class Log
	{
		/// <summary>
		/// Always logs; shows a toast only when bToast is set in debug builds.
		/// </summary>
		public static void d(string msg, bool bToast = false)
		{
			Debug.Log(msg);
			if(Debug.isDebugBuild && bToast) {
				Toast.Show(msg);
			}
		}
	}
}

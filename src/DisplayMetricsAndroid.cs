using UnityEngine;

// The screen density of the Android device (dots per inch); 160 (the baseline density) elsewhere.
public static class DisplayMetricsAndroid
{
	public static float DensityDPI
	{
		get {
			if (Application.platform != RuntimePlatform.Android) {
				return 160f;
			}
			AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject metrics = activity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getDisplayMetrics");
			return metrics.Get<int>("densityDpi");
		}
	}
}

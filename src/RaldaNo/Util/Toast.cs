using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace RaldaNo.Util
{
	public class Toast : MonoBehaviour {
		private static bool bInit = false;
		private static string toastString;
		private static string input;
		private static AndroidJavaObject currentActivity;
		private static AndroidJavaClass UnityPlayer;
		private static AndroidJavaObject context;
		
		private static List<string> msgs = new List<string>();

		private static Toast instance;
		private static GameObject objPref;
		private GameObject toastObj;
		private int round;

		private static void Init() {
			#if !UNITY_EDITOR
			if(Application.platform == RuntimePlatform.Android) {
				UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				currentActivity = UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
				context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
				bInit = true;
			}
			#endif
		}
		public static void Show(string msg)
		{
			if(Application.platform == RuntimePlatform.Android) {
				#if !UNITY_EDITOR
				try{
					if(!bInit) {
						Init();
					}
					toastString = msg;
					currentActivity.Call ("runOnUiThread", new AndroidJavaRunnable (ShowToast));
				} catch(Exception e) {
					Debug.Log (string.Format ("Toast.show failed. ex:{0}", e));
				}
				#endif
			} else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
				EditorShow (msg);
			}
		}
		private static void ShowToast()
		{
			AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
			AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", toastString);
			AndroidJavaObject toast = Toast.CallStatic<AndroidJavaObject> ("makeText", context, javaString, Toast.GetStatic<int> ("LENGTH_SHORT"));
			toast.Call ("show");
		}
		private static void EditorShow(string msg)
		{
			if (instance == null) {
				instance = new GameObject("Toast").AddComponent<Toast>();
				if (objPref == null) {
					objPref = Resources.Load<GameObject> ("RaldaNo/CanvasToast");
				}
			}
			if (objPref == null || instance == null) {
				return;
			}
			if(instance.toastObj == null) {
				instance.toastObj = GameObject.Instantiate(objPref, Vector2.zero, Quaternion.identity) as GameObject;
			}
			msgs.Add (msg);
			MsgsToUI (msgs);
			instance.round++;
			if(instance.round == 1)
            {
                instance.StartCoroutine(instance._EditorShow(instance.toastObj));
			}
		}
		private static void MsgsToUI(List<string> _msgs)
		{
			string _val = string.Empty;
			foreach (string msg in _msgs) {
				_val = _val + msg + "\n";
			}
			UnityEngine.UI.Text text = instance.toastObj.transform.Find ("Text").GetComponent<UnityEngine.UI.Text>();
			text.text = _val;
		}
		private static void RemoveTopMsgs(List<string> _msgs)
		{
			if (_msgs.Count > 0) {
				_msgs.RemoveAt (0);
			}
		}

		protected IEnumerator _EditorShow(GameObject obj)
        {
			while (instance.round > 0) {
				yield return new WaitForSeconds (1.5f);
				RemoveTopMsgs (msgs);
				MsgsToUI (msgs);
				instance.round--;
			}
			Destroy(obj);
        }
	}
}

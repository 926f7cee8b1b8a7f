/*
 * Downloads text or images with Unity's WWW inside coroutines. The async methods start the
 * coroutine on the caller's MonoBehaviour and report through the callback. The sync methods pass
 * the same coroutine to CoroutineManager.WaitCoroutine and return what the callback stored. On
 * error, both paths log and pass null and false.
 */
using System.Collections;
using UnityEngine;

namespace RaldaNo.Util
{
	public class LoaderWeb
    {
		#region [Sync Methods]
		public static string LoadTextSync(string uri)
		{
			string ret = null;
			LoaderWeb instance = new LoaderWeb();
			CoroutineManager.WaitCoroutine (instance._LoadText (uri, delegate(string text, bool isSuccess) {
				ret = text;
			}));
			// Null if the load failed or the callback has not run by the time WaitCoroutine
			// returns.
			return ret;
		}
		public static Sprite LoadImageSync(string uri, int width=100, int height=100)
		{
			Sprite ret = null;
			LoaderWeb instance = new LoaderWeb();
			CoroutineManager.WaitCoroutine (instance._LoadImage (uri, width, height, delegate(Sprite sprite, bool isSuccess) {
				ret = sprite;
			}));
			return ret;
		}
		#endregion
		#region [Async Methods]
        #region [static]
		public static void LoadText(MonoBehaviour coroutinePlayer, string uri, TextLoaderWebCallback callback)
        {
			LoaderWeb instance = new LoaderWeb ();
			coroutinePlayer.StartCoroutine(instance._LoadText(uri, callback));
		}
		public static void LoadImage(MonoBehaviour coroutinePlayer, string uri, int width, int height, ImageLoaderWebCallback callback)
		{
			LoaderWeb instance = new LoaderWeb ();
			coroutinePlayer.StartCoroutine(instance._LoadImage(uri, width, height, callback));
		}
        #endregion
        #region [private Instance]
		private IEnumerator _LoadText(string url, TextLoaderWebCallback callback)
        {
			WWW page = new WWW(url);
			yield return page;
			if(page.error != null)
			{
				Log.d("Error: " + page.error, false);
				callback(null,false);
			}
			else
			{
				callback(page.text, true);
			}
		}
		private IEnumerator _LoadImage(string url, int width, int height, ImageLoaderWebCallback callback)
		{
			WWW page = new WWW(url);
			yield return page;
			if(page.error != null)
			{
				Log.d("Error: " + page.error, false);
				callback(null,false);
			}
			else
			{
				// Width and height only set the initial size, since Texture2D.LoadImage resizes
				// the texture to the decoded image. Point filtering keeps pixels sharp when
				// scaled.
				Texture2D image = new Texture2D(width, height);
				image.filterMode = FilterMode.Point;
				if(image.LoadImage(page.bytes))
				{
					// The sprite covers the whole texture, with its pivot at the centre.
					Sprite sprite = Sprite.Create(image, new Rect(0.0f, 0.0f, image.width, image.height), Vector2.one * 0.5f);
					callback(sprite,true);
				}
				else
				{
					Log.d("Error: Could not load image", false);
					callback(null, false);
				}
			}
        }
        #endregion
        #endregion
    }
}

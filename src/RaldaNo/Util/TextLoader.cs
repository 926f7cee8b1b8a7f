/*
 * Declares the callback type that receives loaded text along with a success flag.
 */
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

namespace RaldaNo.Util {
	public delegate void TextLoaderWebCallback (string text, bool isSuccess);
}

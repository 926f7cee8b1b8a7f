/*
 * Declares callback delegate types for loading sprites from the web or local resources, including
 * country flags and country codes.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace RaldaNo.Util {
	public delegate void ImageLoaderWebCallback (Sprite sprite, bool isSuccess);
	public delegate Sprite LoadCountryFlagFromLocalResource (string countryCode);
	public delegate Sprite LoadUnKnownCountryFlagFromLocalResource ();
	public delegate void DoWhenCountryCodeLoaded(string code, bool isSuccess);
	public delegate void DoWhenCountryFlagLoaded(Sprite flagsprite, bool isSuccess);
}

/*
 * Finds the player's country and delivers a flag sprite through a callback. The country comes from
 * the system language. When that maps to the unknown code xx, it comes from the second
 * comma-separated field of a web lookup instead. Flags come from localLoader when one is set.
 * Otherwise two web image sources are tried in turn, with localLoaderUnknown as the last fallback.
 * Results may arrive later, through coroutines on the given MonoBehaviour.
 */
using System;
using UnityEngine;

namespace RaldaNo.Util
{	
	public class CountryFlag
	{
		/// <summary>
		/// When set, it replaces web loading entirely, and a null sprite from it is reported as a
		/// failure.
		/// </summary>
		public static LoadCountryFlagFromLocalResource localLoader;
		public static LoadUnKnownCountryFlagFromLocalResource localLoaderUnknown;

		#region Lazy API
		public static void GetCountryFlagByCode(MonoBehaviour coroutinePlayer, string countryCode, DoWhenCountryFlagLoaded doLoaded)
		{
			LoadCountryImageByCode (coroutinePlayer, countryCode, doLoaded);
		}

		public static void GetCountryCode(MonoBehaviour coroutinePlayer, DoWhenCountryCodeLoaded doCodeLoaded)
		{
			string countryCode = RaldaNo.Lang.CountryCode.ToCountryCodeByLanguage (Application.systemLanguage);
			countryCode = countryCode.ToLower ();
			if (countryCode == "xx") {
				string url = "http://freegeoip.net/csv/";
				// On failure the callback gets xx and false, which DisplayCountryFlags turns into
				// the unknown flag.
				LoaderWeb.LoadText(coroutinePlayer,url,(string text, bool isSuccess)=>{
					if(!isSuccess){
						doCodeLoaded(countryCode, false);
						return;
					}
					string[] chunk = text.Split(',');
					// Takes the second field, lowercased to match the language-derived codes. A
					// reply without a comma throws inside the callback.
					string code = chunk[1].ToLower();
					doCodeLoaded(code, true);
				});
			}else{
				doCodeLoaded(countryCode,true);
			}
		}

		/// <summary>
		/// Display the country flag.
		/// if the country is unknown display the default flag of unknown.
		/// </summary>
		public static void DisplayCountryFlags(MonoBehaviour coroutinePlayer, DoWhenCountryFlagLoaded doLoaded)
		{
			GetCountryCode (coroutinePlayer, (string code, bool isSuccess)=>{
				if(code == "xx" || !isSuccess){
					// The unknown flag is reported as a success, so callers display it like any
					// other flag.
					if(localLoaderUnknown != null && doLoaded != null){
						doLoaded (localLoaderUnknown(), true);
					}else{
						doLoaded (null, false);
					}
					return;
				}
				LoadCountryImageByCode(coroutinePlayer, code, doLoaded);
			});

		}

		static void LoadCountryImageByCode(MonoBehaviour coroutinePlayer, string countryCode, DoWhenCountryFlagLoaded doWhenLoaded)
		{
			if (localLoader != null) {
				if(doWhenLoaded != null){
					Sprite l_image = localLoader(countryCode);
					doWhenLoaded(l_image, l_image != null);
				}
				return;
			}
			// Requests a 32x32 sprite from the primary source. On failure the alternative source
			// is tried once before the unknown fallback.
			LoaderWeb.LoadImage(coroutinePlayer, ApiURLBuilderCountryCodeToImage(countryCode), 32, 32, (Sprite sprite, bool bSuccess)=> {
				if(!bSuccess){
					LoaderWeb.LoadImage(coroutinePlayer, ApiURLBuilderCountryCodeToImage(countryCode,true), 32, 32, (Sprite sprite2, bool bSuccess2)=> {
						if(!bSuccess2){
							if(localLoaderUnknown != null && doWhenLoaded != null){
								doWhenLoaded(localLoaderUnknown(), true);
							}else{
								doWhenLoaded(null, false);
							}
							return;
						}
						if(doWhenLoaded != null){
							doWhenLoaded (sprite2, true);
						}
					});
					return;
				}
				if(doWhenLoaded != null){
					doWhenLoaded (sprite, true);
				}
			});
		}

		private static string ApiURLBuilderCountryCodeToImage(string countryCode, bool alternative=false)
		{
			return alternative?string.Format ("http://www.countryflags.io/{0}/shiny/64.png", countryCode)
				: string.Format ("https://www.geoips.com/assets/img/flag/128/{0}.png", countryCode);
		}
		#endregion
	}
}

/*
 * Loads a YAML string table for one language from Unity resources and looks up strings by id.
 * LoadStringMap must run before GetStr. It stores the parsed table in the shared static strMap,
 * and GetStr returns NO_STR until then or for an unknown id. An empty language code picks the
 * system language, and only while no table is loaded yet. An explicit code reloads every time,
 * falling back to the DEFAULT_LANG resource when the requested one is missing.
 */
using System;
using System.IO;
using YamlDotNet.Serialization;
using UnityEngine;

namespace RaldaNo.Lang
{	
	public class MText
	{
		public const string DEFAULT_LANG = "us";
		public const string NO_STR = "UNDEFINED";
		public static string _langCode = DEFAULT_LANG;
		public static StrMap strMap;
		
		public static string GetStr(string sid)
		{
			if (strMap == null) {
				Debug.LogError ("No StringMap. Load Map first.");
				return NO_STR;
			}

			string result;
			if (strMap.Contents.TryGetValue (sid, out result)) {
				// Strips one trailing newline, such as the one a YAML literal block keeps at its
				// end; "abc\n" becomes "abc".
				if(!string.IsNullOrEmpty(result) && result.LastIndexOf('\n') == result.Length-1){
					result = result.Substring (0, result.Length - 1);
				}
				return result;
			}
			else
				return NO_STR;
		}
		
		public static void LoadStringMap(string langCode = "")
		{
			if (langCode == string.Empty) {
				if (strMap != null)
					return;
				langCode = CountryCode.ToCountryCodeByLanguage (Application.systemLanguage);
				langCode = langCode.ToLower ();
				// xx is the unknown-country marker that CountryFlag also checks, and it is
				// replaced by DEFAULT_LANG.
				if (langCode == "xx")
					langCode = DEFAULT_LANG;
			}
			// _langCode is recorded before loading, so it keeps the requested code even when the
			// default resource is loaded instead or nothing loads.
			_langCode = langCode;
			TextAsset mainText = Resources.Load ("language/lang_" + langCode) as TextAsset;
			if (mainText == null) {
				mainText = Resources.Load ("language/lang_" + DEFAULT_LANG) as TextAsset;
				if (mainText == null) {
					Debug.LogError ("ERROR fail to load language:" + langCode);
					return;
				}
			}
			strMap = ReadYAML<StrMap> (mainText.text);
		}

		public static string GetLangCode()
		{
			return _langCode;
		}
		#region yaml library
		/// <summary>
		/// Returns null for null text or when parsing throws. The exception is only logged, so a
		/// bad file leaves strMap null.
		/// </summary>
		private static T ReadYAML<T>(string text) where T : class
		{
			if (text == null) {
				return default(T);
			}
			T result = default(T);
			StringReader sr = new StringReader (text);
			Deserializer deserializer = new DeserializerBuilder().Build();

			try{
				result = deserializer.Deserialize<T>(sr);
				sr.Close();
			}catch( Exception e ){
				UnityEngine.Debug.Log (e.ToString ());
			}
			
			return result;
		}
		#endregion
	}
}

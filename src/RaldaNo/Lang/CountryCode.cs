/*
 * Maps a Unity system language to a lowercase two-letter region code, such as English to "us". Any
 * language missing from the table falls back to "xx". Several languages share a code: Catalan and
 * Spanish both give "es", and all Chinese variants give "cn". So a code cannot be turned back into
 * one language, and callers should treat the result only as a rough region hint.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaNo.Lang
{
    public class CountryCode
    {
        /// <summary>
        /// Fallback code, stored in the table under SystemLanguage.Unknown.
        /// </summary>
        public const string UNKNOWN_COUNTRY = "xx";

        /// <summary>
        /// Values are upper case and lowered on lookup, so each entry must be a plain string. Each
        /// language appears only once, because a duplicate key would throw while the static field
        /// is initialized.
        /// </summary>
        private static readonly Dictionary<SystemLanguage, string> COUTRY_CODES =
            new Dictionary<SystemLanguage, string>
            {
                {SystemLanguage.Afrikaans, "ZA"},
                {SystemLanguage.Arabic, "SA"},
                {SystemLanguage.Basque, "US"},
                {SystemLanguage.Belarusian, "BY"},
                {SystemLanguage.Bulgarian, "BJ"},
                {SystemLanguage.Catalan, "ES"},
                {SystemLanguage.Chinese, "CN"},
                {SystemLanguage.Czech, "HK"},
                {SystemLanguage.Danish, "DK"},
                {SystemLanguage.Dutch, "BE"},
                {SystemLanguage.English, "US"},
                {SystemLanguage.Estonian, "EE"},
                {SystemLanguage.Faroese, "FU"},
                {SystemLanguage.Finnish, "FI"},
                {SystemLanguage.French, "FR"},
                {SystemLanguage.German, "DE"},
                {SystemLanguage.Greek, "JR"},
                {SystemLanguage.Hebrew, "IL"},
                {SystemLanguage.Icelandic, "IS"},
                {SystemLanguage.Indonesian, "ID"},
                {SystemLanguage.Italian, "IT"},
                {SystemLanguage.Japanese, "JP"},
                {SystemLanguage.Korean, "KR"},
                {SystemLanguage.Latvian, "LV"},
                {SystemLanguage.Lithuanian, "LT"},
                {SystemLanguage.Norwegian, "NO"},
                {SystemLanguage.Polish, "PL"},
                {SystemLanguage.Portuguese, "PT"},
                {SystemLanguage.Romanian, "RO"},
                {SystemLanguage.Russian, "RU"},
                {SystemLanguage.SerboCroatian, "SP"},
                {SystemLanguage.Slovak, "SK"},
                {SystemLanguage.Slovenian, "SI"},
                {SystemLanguage.Spanish, "ES"},
                {SystemLanguage.Swedish, "SE"},
                {SystemLanguage.Thai, "TH"},
                {SystemLanguage.Turkish, "TR"},
                {SystemLanguage.Ukrainian, "UA"},
                {SystemLanguage.Vietnamese, "VN"},
                {SystemLanguage.ChineseSimplified, "CN"},
                {SystemLanguage.ChineseTraditional, "CN"},
                {SystemLanguage.Hungarian, "HU"},
                {SystemLanguage.Unknown, UNKNOWN_COUNTRY}
            };

        public static string ToCountryCodeByLanguage(SystemLanguage language)
        {
            string code;

            // TryGetValue avoids an exception for a language with no entry. The fallback below
            // then reads the Unknown entry, which must stay in the table.
            if (COUTRY_CODES.TryGetValue(language, out code))
            {
                return code.ToLower();
            }
            //Unknown country
            return COUTRY_CODES[SystemLanguage.Unknown].ToLower();
        }
    }
}

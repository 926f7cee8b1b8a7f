/*
 * Holds string-to-string content pairs; the dictionary is null until assigned.
 */
using System.Collections.Generic;

namespace RaldaNo.Lang
{
    public class StrMap
    {
        public Dictionary<string, string> Contents { get; set; }
    }
}

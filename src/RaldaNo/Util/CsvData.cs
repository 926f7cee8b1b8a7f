/*
 * Parses key,value lines into a string dictionary and answers lookups that read the keys as
 * numbers: a threshold match, the neighbouring keys and a sum. The numeric methods walk Keys in
 * enumeration order and skip any key that fails to parse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaNo.Util
{
	/*
    	csv
    	key,value
    	key2,value2
    	...
    */

    public class CsvData
    {
    	public Dictionary<string, string> dataDic = new Dictionary<string, string> ();

    	public CsvData()	{
    	}

		public static CsvData GetTable1DDataFromCsv(string csv)
		{
			CsvData csvData = new CsvData ();
			try{
                string[] lines = csv.Split (new char[]{ '\r', '\n' });
				foreach (string line in lines) {
					string[] rows = line.Split (new char[]{ ',' }, System.StringSplitOptions.RemoveEmptyEntries);
					if (rows.Length > 1) {
						// Add throws on a duplicate key. The catch then logs and stops, so rows
						// after the duplicate are lost while earlier rows stay.
						csvData.dataDic.Add (rows[0], rows[1]);
					}
				}
			} catch(Exception e) {
				Debug.Log (e.Message);
			}

			return csvData;
		}

		public string GetValue(string key)
        {
            return dataDic[key];
        }
		/// <summary>
		/// Returns the value of the last enumerated key not above num. For example, keys 0,10,20
		/// with num 15 give the value of "10"; if no key qualifies, the result is empty.
		/// </summary>
		public string GetRangeValue(float num)
		{
			string ret = string.Empty;
			foreach (string key in dataDic.Keys) {
				try{
					if (float.Parse (key) <= num) {
						ret = dataDic [key];
					}
				} catch (Exception) {
				}
			}
			return ret;
		}
		/// <summary>
		/// Keys 0,10,20,30 with key "15" give prevKey "10" and nextKey "20". An unparsable key
		/// counts as 0.
		/// </summary>
		public Dictionary<string, string> GetWrapKey(string key)
		{
			Dictionary<string, string> ret = new Dictionary<string, string> ();
			string finalValue = string.Empty;
			float origNum = 0f;
			try{
				origNum = float.Parse (key);
			} catch (Exception) {
			}
            float potenFinalNum = 0f;
            float nextNum = 0f;
            foreach (string _key in dataDic.Keys)
            {
                try
                {
                    if (float.Parse(_key) <= origNum) {
                        finalValue = dataDic [_key];
                        potenFinalNum = float.Parse (_key);
                        nextNum = 0f;
                    }
                    else if(nextNum < 1f)   {
                        nextNum = float.Parse (_key);
                    }
                }
				catch (Exception) {
				}
            }
			ret ["prevKey"] = potenFinalNum.ToString ();
			ret ["nextKey"] = nextNum.ToString ();
			return ret;
		}

		public string GetAccumulateValue(float num)
		{
			float total = 0f;
			foreach (string key in dataDic.Keys) {
				try{
					// Keys are parsed as int, so a key like "1.5" throws and is skipped. Values
					// not above zero are left out of the total.
					if (int.Parse (key) <= num) {
						float _val = float.Parse(dataDic [key]);
						if (_val > 0f) {
							total += _val;
						}
					}
				} catch (Exception) {
				}
			}
			return total.ToString ();
		}
    }
}

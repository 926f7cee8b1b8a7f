/*
 * Builds a static list of ten random comma-separated strings, then times four ways of writing it
 * under Application.persistentDataPath: plain lines, lines with each character XORed by key, a
 * BinaryFormatter stream, and the same serialized bytes as one Base64 line. One Stopwatch is
 * shared, and each step runs between Start and Stop, prints its elapsed time, and is Reset before
 * the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveLoad : MonoBehaviour 
{
	public Stopwatch time;
	/// <summary>
	/// Static, so it outlives this component and each Start call appends ten more entries; all four
	/// save methods read it.
	/// </summary>
	public static List<string> mylist = new List<string>();

	int key = 129;
	// Use this for initialization
	void Start () {
		time = new Stopwatch ();
		time.Start ();



		// list with values
		for (int i = 0; i < 10; i++) 
		{
			string index = string.Empty;
			// Random.Range with int arguments excludes the maximum, so tox and toz fall in 0 to 10
			// and w in 0 to 3, giving entries such as "7,3,2".
			int tox = UnityEngine.Random.Range(0, 11);
			int toz = UnityEngine.Random.Range(0, 11);
			int w = UnityEngine.Random.Range(0, 4);
			index = tox + "," + toz + "," + w;
			mylist.Add(index);
		}
		time.Stop ();
		print ("Time to generate values" + time.Elapsed);
		time.Reset ();


		time.Start ();
		SaveInt ();
		time.Stop ();
		print ("Int save time:" + time.Elapsed);
		time.Reset ();


		time.Start ();
		SaveXOR ();
		time.Stop ();
		print ("XOR save time:" + time.Elapsed);
		time.Reset ();

		time.Start ();
		SaveBinaryFormatter ();
		time.Stop ();
		print ("BF save time:" + time.Elapsed);
		time.Reset ();

		time.Start ();
		SaveBinaryFormatter64String ();
		time.Stop ();
		print ("64 save time:" + time.Elapsed);
		time.Reset ();

    }

	void SaveInt()
	{
		StreamWriter sw = new StreamWriter (Application.persistentDataPath + "/int.txt");
		for (int i = 0; i < mylist.Count; i++) 
		{
			string data = mylist[i];
			sw.WriteLine (data);
			sw.Flush ();
		}
		sw.Close ();

	}


	void SaveXOR()
	{
		StreamWriter sw = new StreamWriter (Application.persistentDataPath + "/XOR.txt");
		for (int i = 0; i < mylist.Count; i++) 
		{
			string data = mylist[i];
			sw.WriteLine (EncryptDecrypt(data));
			sw.Flush ();
		}
		sw.Close ();
	}

	/// <summary>
	/// XORs each char with key, so the same call also decodes, since applying it twice restores the
	/// text: for '1' (49) with key 129, 49 ^ 129 = 176 and 176 ^ 129 = 49. Empty input returns an
	/// empty string.
	/// </summary>
	public string EncryptDecrypt(string textToEncrypt)
	{
		StringBuilder inSb = new StringBuilder(textToEncrypt);
		StringBuilder outSb = new StringBuilder(textToEncrypt.Length);

		for (int i = 0; i < textToEncrypt.Length; i++) 
		{
			char c = inSb[i];
			c = (char)(c ^ key);
			outSb.Append(c);
		}

		return outSb.ToString();
	}

    void SaveBinaryFormatter()
    {
        BinaryFormatter binary = new BinaryFormatter();
        FileStream save = File.Create(Application.persistentDataPath + "/bf.txt");
        binary.Serialize(save, mylist);
        save.Close();
    }

    void SaveBinaryFormatter64String()
    {
        BinaryFormatter binary = new BinaryFormatter();
		StreamWriter sw = new StreamWriter (Application.persistentDataPath + "/64.txt");
		MemoryStream memorystream = new MemoryStream();
		binary.Serialize(memorystream, mylist);
		// The whole serialized stream is taken with ToArray and written as a single Base64 line.
		string x = System.Convert.ToBase64String(memorystream.ToArray());
		sw.WriteLine (x);
		sw.Close ();
    }
}

/*
 * Converts legacy text map resources into SchemaMap objects and writes them as YAML, once, when
 * the component starts. Convert tries every stage number from NUM_MIN to NUM_MAX. For each one it
 * loads the text resource, parses its two tile layers into an OriginalMap, remaps the tile codes
 * into a SchemaMap's kind and property layers, and saves the result under
 * Application.persistentDataPath. Saving goes through YamlFlowStyleSequenceTypeConverter, so map
 * rows are written one per line.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using YamlDotNet.Serialization.EventEmitters;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;


public class MapConverter : MonoBehaviour
{
    /// <summary>
    /// Parse result: each list entry is one row of tile codes, in file order. TileLayer1 decides
    /// the kind layer and TileLayer2 seeds the property layer.
    /// </summary>
    public class OriginalMap
    {
        public List<int[]> TileLayer1 = new List<int[]>();
        public List<int[]> TileLayer2 = new List<int[]>();
    }

    /// <summary>
    /// Inclusive range of stage numbers that Convert tries. A stage with no resource costs only a
    /// log line, so gaps in the numbering are harmless.
    /// </summary>
    private const int NUM_MIN = 1;
    private const int NUM_MAX = 3000;

    void Start()
    {
        Convert();
    }

    private void Convert()
    {
        for (int stage = NUM_MIN; stage <= NUM_MAX; stage++)
        {
            string originalMapPath = string.Format("map_ori/mapdata{0}", stage);

            string text = ReadFile(stage, originalMapPath);
            if (text == null)
            {
                continue;
            }

            // A malformed row makes int.Parse throw, and nothing here catches it, so the loop
            // stops and later stages are not converted.
            OriginalMap o = TextToOriginalObject(text);

            SchemaMap m = ConvertOriginalObjectToABBObject(o);


            SaveABBObjectToFile(m, Application.persistentDataPath + "/" + SchemaConfig.Repository.GetFileName(stage));
        }
    }

    private string ReadFile(int idx, string filepath)
    {
        try
        {
            Debug.Log(string.Format("[{0}] readfile :{1}", idx, filepath));
            // Resources.Load returns null when no asset exists at the path. file.text then throws,
            // and the catch turns the missing stage into null, which Convert skips.
            TextAsset file = Resources.Load<TextAsset>(filepath);
            return file.text;
        }
        catch (Exception ex)
        {
            Debug.Log("Can't read file:" + filepath + " e:" + ex);
            return null;
        }
    }

    /// <summary>
    /// Scans for [layer] lines. The line after each must contain '=', and its right side picks the
    /// layer; other layer names are ignored. One more line is skipped, then rows are read until a
    /// line containing '.' has been added. A header line without '=' throws, as does input that
    /// ends before the '.' row.
    /// </summary>
    private OriginalMap TextToOriginalObject(string text)
    {
        OriginalMap m = new OriginalMap();

        using (StringReader reader = new StringReader(text) )
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line == "[layer]")
                {
                    line = reader.ReadLine();

                    string[] tokens = line.Split('=');

                    if (tokens[1] == "Tile Layer 1")
                    {
                        line = reader.ReadLine();

                        do
                        {
                            line = reader.ReadLine();
                            // Example: "0,3,1," becomes "0,3,1" and then [0,3,1]. A closing row
                            // "2,2,0." loses its '.' the same way, is still added, and ends the
                            // loop.
                            string data = line.Substring(0, line.Length - 1);
                            string[] numbers = data.Split(',');

                            int[] n = stringsToInts(numbers);
                            m.TileLayer1.Add(n);
                        } while (line.LastIndexOf('.') < 0);
                    }
                    else if (tokens[1] == "Tile Layer 2")
                    {
                        line = reader.ReadLine();
                        do
                        {
                            line = reader.ReadLine();
                            string data = line.Substring(0, line.Length - 1); // 뒤에 ','가 부착돼있어서 제거. (0,1,..., 소수전까지 카운트)
                            string[] numbers = data.Split(',');

                            int[] n = stringsToInts(numbers);
                            m.TileLayer2.Add(n);
                        } while (line.LastIndexOf('.') < 0);
                    }
                }
            }
        }
        return m;
    }

    private int[] stringsToInts(string[] strings)
    {
        int[] result = new int[strings.Length];

        for(int i = 0; i < result.Length; i++)
        {
            result[i] = int.Parse(strings[i]);
        }
        return result;
    }

    /// <summary>
    /// Size comes from TileLayer2: x is the length of its first row and y is its row count, so
    /// TileLayer1 needs at least that many rows and columns. Every cell starts at kind 0, and the
    /// TileLayer1 code then sets the kind and may override the property.
    /// </summary>
    private SchemaMap ConvertOriginalObjectToABBObject(OriginalMap ori)
    {
        SchemaMap el = new SchemaMap();

        el.size = new SchemaMap.SchemaMapSize();
        el.size.x = ori.TileLayer2[0].Length;
        el.size.y = ori.TileLayer2.Count;

        el.layers = new SchemaMap.SchemaMapLayer[2];
        el.layers[0] = new SchemaMap.SchemaMapLayer();
        el.layers[1] = new SchemaMap.SchemaMapLayer();

        el.layers[0].name = "kind";
        el.layers[1].name = "property";

        el.layers[0].map = new int[el.size.y][];
        el.layers[1].map = new int[el.size.y][];

        for(int i = 0; i < el.size.y; i++)
        {
            el.layers[0].map[i] = new int[el.size.x];
            el.layers[1].map[i] = new int[el.size.x];

            for(int j = 0; j < el.size.x; j++)
            {
                

                // Copied first so the switch can overwrite it. Codes with no case, such as 20,
                // keep kind 0 and this value.
                el.layers[1].map[i][j] = ori.TileLayer2[i][j];
                // Example: code 8 with TileLayer2 value 5 gives kind 11 and property 1. Code 3
                // with value 5 gives kind 2 and keeps 5. Code 10 gives kind 0 and property 0.
                switch(ori.TileLayer1[i][j])
                {
                
                case 0: // air
                case 2: // shooter 
                case 10: // blank
                    el.layers[1].map[i][j] = 0;
                    break;
                case 1: // blockfull
                case 11: 
                case 12:
                case 13:
                case 16:
                case 17:
                    el.layers[0].map[i][j] = 1;
                    break;
                case 3: // blockhalf
                    el.layers[0].map[i][j] = 2;
                    break;
                case 4: // blockhole
                    el.layers[0].map[i][j] = 4;
                    break;
                case 5: // blocktriangle
                    el.layers[0].map[i][j] = 3;
                    break;
                case 6: // switchpanel
                    el.layers[0].map[i][j] = 5;
                    break;

                case 7: // switch 1
                    el.layers[0].map[i][j] = 10;
                    el.layers[1].map[i][j] = 1;
                    break;
                case 8: // switch 2
                    el.layers[0].map[i][j] = 11;
                    el.layers[1].map[i][j] = 1;
                    break;
                case 9: // switch 3
                    el.layers[0].map[i][j] = 12;
                    el.layers[1].map[i][j] = 1;
                    break;
                case 14: // Swap
                case 15:
                case 18:
                case 19:
                case 23:
                    el.layers[0].map[i][j] = 8;
                    el.layers[1].map[i][j] = 1;
                    break;
                case 21: // SwitchBlock_Color On Off
                case 22:
                    el.layers[0].map[i][j] = 6;
                    el.layers[1].map[i][j] = 1;
                    break;
                case 24: // Traveller
                    el.layers[0].map[i][j] = 14;
                    el.layers[1].map[i][j] = 1;
                    break;
                default:
                    break;
                }
            }
        }

        return el;
    }
    
    /// <summary>
    /// With appendExtension false, the path is used exactly. File.WriteAllText replaces an existing
    /// file and throws if the directory does not exist.
    /// </summary>
    public static void SaveABBObjectToFile(SchemaMap abb, string filepath, bool appendExtension = true)
    {
        var serializer = new SerializerBuilder()
            .WithTypeConverter(new YamlFlowStyleSequenceTypeConverter())
            .Build();

        string yaml = serializer.Serialize(abb);

        string extension = appendExtension ? ".yaml" : string.Empty;

        File.WriteAllText(filepath + extension, yaml);

    }

    /// <summary>
    /// Returns null both for null text and when deserialization throws (after logging the
    /// exception), so callers cannot tell the two cases apart. A plain deserializer is built
    /// because the flow-style converter cannot read.
    /// </summary>
    private static T ReadYAML<T>(string text) where T : class
    {
        if (text == null)
        {
            return null;
        }

        T m = null;

        StringReader reader = new StringReader(text);
        var deserializer = new DeserializerBuilder().Build();

        try
        {
            m = deserializer.Deserialize<T>(reader);
            reader.Close();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        return m;
    }
}

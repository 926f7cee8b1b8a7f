/*
 * Finds and parses stage maps stored as YAML. StageMapLoader.Initialize loads a SchemaConfig once,
 * trying a file in persistentDataPath, then a remote config fetched over the web, then the bundled
 * Resources asset, and finally an empty config. SchemaConfig keeps an ordered list of repositories
 * (local folder, URL or Resources). The first repository that actually returns a map becomes
 * active and serves all later id picks and loads; if none does, a default ingame repository
 * replaces the list. Map text becomes a SchemaMap, with the older SchemaMapV00 layout as a
 * fallback in LoadFromContent, and static helpers count bricks and validate layer sizes and
 * overlaps.
 */
using System;
using System.IO;
using UnityEngine;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using RaldaNo.Util;

namespace Stage
{
    /**
     * @brief config.yaml
     */
    public class SchemaConfig
    {
        public const int MAPID_MAX = 300;
        /// <summary>
        /// Upper id bound for the default ingame repository built by CreateDefaultIngameFolder.
        /// </summary>
        public const int INGAME_MAPID_MAX = 40;
        /// <summary>
        /// File name appended to the remote base path when fetching the config; debug builds use
        /// the test base path.
        /// </summary>
        public const string CONFIG_FILENAME = "config_v2.6.0.yaml";
        public const string CONFIG_REMOTE_PATH = "https://maps.example:9977/";
        public const string CONFIG_REMOTE_PATH_TEST = "https://maps.example:9972/";

        /// <summary>
        /// One map source as read from the config. location picks the loader, path is a subfolder
        /// under persistentDataPath for local sources, url is the base address for remote ones, and
        /// either limit or min/max bounds the ids that can be picked.
        /// </summary>
        public class Repository
        {
            public const string LOCATION_LOCAL = "local";
            public const string LOCATION_REMOTE = "remote";
            public const string LOCATION_INGAME = "ingame";

            public string location { get; set; }
            public string path { get; set; }
            public string url { get; set; }
            public int[] limit { get; set; }
            public int min { get; set; }
            public int max { get; set; }

            /// <summary>
            /// With limit set, one listed id is picked uniformly; the int overload of Random.Range
            /// excludes its upper bound, so Length reaches every index. Otherwise the id is picked
            /// from min to max inclusive, with a min of 0 or less treated as 1, e.g. min 0 and max
            /// 40 give 1 to 40.
            /// </summary>
            public int SelectMapId()
            {
                int mapid = -1;

                if (limit != null)
                {
                    mapid = limit[UnityEngine.Random.Range(0, limit.Length)];
                }
                else
                {
                    mapid = UnityEngine.Random.Range(min <= 0 ? 1 : min, max + 1);
                }

                return mapid;
            }

            /// <summary>
            /// An unrecognised location returns null, which FindIdAndSetActiveIndex treats as a
            /// source with no map.
            /// </summary>
            public string GetStageMapContent(int mapid)
            {
                string content = null;
                switch (location)
                {
                    case LOCATION_LOCAL:
                        content = GetStageContentsLocal(mapid);
                        break;

                    case LOCATION_REMOTE:
                        content = GetStageContentsRemote(mapid);
                        break;

                    case LOCATION_INGAME:
                        content = GetStageContentsIngame(mapid);
                        break;
                }

                return content;
            }

            /// <summary>
            /// Pads to four digits: 7 gives stage_0007, while 12345 stays stage_12345.
            /// </summary>
            public static string GetFileName(int id)
            {
                return "stage_" + id.ToString().PadLeft(4, '0');
            }

            /// <summary>
            /// A missing file or a read error is logged and returned as null.
            /// </summary>
            private string GetStageContentsLocal(int id)
            {
                try
                {
                    string filename = Application.persistentDataPath;
                    if (path != null)
                        filename = Path.Combine(filename, path);
                    filename = Path.Combine(filename, GetFileName(id) + ".yaml");

                    string supportText = File.ReadAllText(filename);

                    return supportText;
                }
                catch (Exception ex)
                {
                    Log.d("Read local mapfile fail:" + ex, false);
                }
                return null;
            }

            private string GetStageContentsRemote(int id)
            {
                if (url != null)
                {
                    string filename = GetFileName(id);
                    // Line breaks in the configured url are removed. The file name is appended
                    // directly, so url must end with a path separator.
                    string urlfull = url.Replace('\n'.ToString(), string.Empty) + filename + ".yaml";

                    return LoaderWeb.LoadTextSync(urlfull);
                }
                return null;
            }

            private string GetStageContentsIngame(int id)
            {
                string filename = GetFileName(id);
                // Loads Resources/map/stage_NNNN as a TextAsset; Resources paths omit the file
                // extension.
                TextAsset txt = Resources.Load<TextAsset>("map/" + filename);
                if (txt != null && txt.text != null)
                {
                    return txt.text;
                }

                return null;
            }
        }

        public Repository[] repository { get; set; }
        public SchemaConfigPVP pvp { get; set; }

        /// <summary>
        /// Index of the repository chosen by the first lookup; it is -1 until then.
        /// </summary>
        public int activeIndex = -1;

        /// <summary>
        /// Walks the repositories in order and probes each one with a fresh random id from its own
        /// range (idConfirmed -1) or with the given id. The first repository that returns content
        /// becomes active, and the probed id is returned. If none answers, the list is replaced by
        /// a single default ingame repository and an id is picked from it without a probe.
        /// </summary>
        private int FindIdAndSetActiveIndex(int idConfirmed = -1)
        {
            int idMap = -1;
            bool isValidIndex = false;
            if (this.repository != null)
            {
                for (int i = 0; i < this.repository.Length; i++)
                {
                    SchemaConfig.Repository repo = this.repository[i];

                    idMap = (idConfirmed == -1) ? repo.SelectMapId() : idConfirmed;
                    var filebuf = repo.GetStageMapContent(idMap);
                    if (filebuf != null)
                    {
                        this.activeIndex = i;
                        isValidIndex = true;
                        break;
                    }
                }
            }

            // このルートでも存在しなかった
            if (!isValidIndex)
            {
                // The configured sources are dropped here for the rest of the session.
                this.repository = new Repository[1];
                this.repository[0] = SchemaConfig.CreateDefaultIngameFolder();
                this.activeIndex = 0;

                idMap = (idConfirmed == -1) ? repository[0].SelectMapId() : idConfirmed;
            }

            return idMap;
        }

        public int SelectMapId()
        {
            // Once a repository is active, ids come only from it. The id found by the first probe
            // is known to exist; later ids are not checked.
            if (this.activeIndex != -1)
            {
                return this.repository[activeIndex].SelectMapId();
            }

            return FindIdAndSetActiveIndex(-1);
        }

        public string GetStageMapContent(int id)
        {
            if (this.activeIndex != -1)
            {
                return this.repository[activeIndex].GetStageMapContent(id);
            }

            // The probe uses this exact id, so the first load picks the first source that has that
            // particular map.
            FindIdAndSetActiveIndex(id);    // 決め打ち

            return this.repository[activeIndex].GetStageMapContent(id);
        }

        public static SchemaConfig.Repository CreateDefaultIngameFolder()
        {
            Repository repo = new Repository()
            {
                location = Repository.LOCATION_INGAME,
                min = 1,
                max = INGAME_MAPID_MAX,
            };

            return repo;
        }
    }

    /**
     * @brief Load map data
     *
     * from config.yaml
    */
    public class StageMapLoader
    {
        /// <summary>
        /// Config shared by all static calls; Initialize fills it once.
        /// </summary>
        public static SchemaConfig config = null;
        private static bool isInitialized = false;

        /// <summary>
        /// Each fallback step runs only while config is still null. Text that fails to parse yields
        /// null and falls through to the next source. isInitialized is set even when every source
        /// failed, so later calls do not retry.
        /// </summary>
        public static void Initialize()
        {
            if (isInitialized)
                return;

            /**
             * ローカルファイルが存在すれば利用する
             */
            try
            {
                string filename = Application.persistentDataPath;
                filename = Path.Combine(filename, "config.yaml");

                string supportText = File.ReadAllText(filename);
                config = ReadYAML<SchemaConfig>(supportText);
            }
            catch (Exception ex)
            {
                Log.d("Read local config fail:" + ex, false);
            }
            if (config == null)
            {
                /**
                 * リモートの設定ファイルを探す
                 */
                string configUrl = Debug.isDebugBuild ? SchemaConfig.CONFIG_REMOTE_PATH_TEST : SchemaConfig.CONFIG_REMOTE_PATH;
                string configText = LoaderWeb.LoadTextSync(configUrl + SchemaConfig.CONFIG_FILENAME);
                if (configText != null)
                {
                    config = ReadYAML<SchemaConfig>(configText);
                }
            }

            if (config == null)
            {
                /**
                 * インゲームの設定ファイルを探す
                 */
                config = new SchemaConfig();

                TextAsset txt = Resources.Load<TextAsset>("map/config");
                if (txt.text != null)
                {
                    config = ReadYAML<SchemaConfig>(txt.text);
                }
            }

            // Covers a bundled config that failed to parse. An empty config has no repositories,
            // so the first lookup falls back to the default ingame repository.
            if (config == null)
            {
                config = new SchemaConfig();
            }

            isInitialized = true;
        }

        /// <summary>
        /// Uses a YamlDotNet deserializer with default settings, so YAML keys must match member
        /// names as written. A parse error, including a key with no matching member, is logged and
        /// returns null.
        /// </summary>
        private static T ReadYAML<T>(string text)
            where T : class
        {
            if (text == null)
            {
                return null;
            }

            T result = null;

            StringReader source = new StringReader(text);

            var deserializer = new DeserializerBuilder()
                .Build();

            try
            {
                result = deserializer.Deserialize<T>(source);

                source.Close();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }

            return result;
        }

        /**
        * @brief Select random stage map id from config
        */
        public static int SelectMapId()
        {
            // Initializes on demand, so callers need no setup order.
            Initialize();
            return config.SelectMapId();
        }

        public static string LoadContent(int id)
        {
            Initialize();
            return config.GetStageMapContent(id);
        }

        public static SchemaMap LoadFromContent(string content)
        {
            // Tries the current schema first; if that parse fails, it tries the SchemaMapV00
            // layout and converts the result.
            SchemaMap map = ReadYAML<SchemaMap>(content);
            if (map == null)
            {
                SchemaMapV00 mapv00 = ReadYAML<SchemaMapV00>(content);

                if (mapv00 != null)
                    map = new SchemaMap(mapv00);
            }

            return map;
        }

        public static SchemaMap Load(int id)
        {
            Initialize();

            // Parses only the current schema, with no SchemaMapV00 fallback as in LoadFromContent.
            SchemaMap map = ReadYAML<SchemaMap>(config.GetStageMapContent(id));

            return map;
        }

        /// <summary>
        /// Counts the cells in the layer named kind whose value is one of the five brick kinds. The
        /// row width comes from the first row, values of zero or less are skipped before the
        /// switch, and values matching none of the listed kinds add nothing.
        /// </summary>
        public static int GetBrickCount(SchemaMap map)
        {
            if (map == null)
            {
                return 0;
            }

            int countBrick = 0;

            foreach (SchemaMap.SchemaMapLayer layer in map.layers)
            {
                // ブロックか否かの配列に対する処理
                if (layer.name == "kind" && layer.map != null)
                {
                    int rowLen = layer.map.GetLength(0);
                    int colLen = layer.map[0].GetLength(0);

                    for (int r = 0; r < rowLen; r++)
                    {
                        for (int c = 0; c < colLen; c++)
                        {
                            if (layer.map[r][c] > 0)
                            {
                                switch ((SchemaMap.SchemaMapBrickKind)layer.map[r][c])
                                {
                                    case SchemaMap.SchemaMapBrickKind.EMPTY:
                                        break;

                                    case SchemaMap.SchemaMapBrickKind.BRICK:
                                    case SchemaMap.SchemaMapBrickKind.BRICK_LB:
                                    case SchemaMap.SchemaMapBrickKind.BRICK_LT:
                                    case SchemaMap.SchemaMapBrickKind.BRICK_RB:
                                    case SchemaMap.SchemaMapBrickKind.BRICK_RT:
                                        countBrick += 1;
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            return countBrick;
        }


        /// <summary>
        /// Same scan as GetBrickCount, but each brick cell adds the value at the same cell of
        /// layers[1] instead of 1, e.g. two brick cells holding 3 and 5 there give 8.
        /// </summary>
        public static int GetBrickSum(SchemaMap map)
        {
            if (map == null)
            {
                return 0;
            }

            int countBrick = 0;

            foreach (SchemaMap.SchemaMapLayer layer in map.layers)
            {
                // ブロックか否かの配列に対する処理
                if (layer.name == "kind" && layer.map != null)
                {
                    int rowLen = layer.map.GetLength(0);
                    int colLen = layer.map[0].GetLength(0);

                    for (int r = 0; r < rowLen; r++)
                    {
                        for (int c = 0; c < colLen; c++)
                        {
                            if (layer.map[r][c] > 0)
                            {
                                switch ((SchemaMap.SchemaMapBrickKind)layer.map[r][c])
                                {
                                    case SchemaMap.SchemaMapBrickKind.EMPTY:
                                        break;

                                    case SchemaMap.SchemaMapBrickKind.BRICK:
                                    case SchemaMap.SchemaMapBrickKind.BRICK_LB:
                                    case SchemaMap.SchemaMapBrickKind.BRICK_LT:
                                    case SchemaMap.SchemaMapBrickKind.BRICK_RB:
                                    case SchemaMap.SchemaMapBrickKind.BRICK_RT:
                                        countBrick += map.layers[1].map[r][c];
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            return countBrick;
        }

        /// <summary>
        /// Loads a map and logs whether each layer fits the declared size and whether items
        /// overlap. The result goes only to the log.
        /// </summary>
        public static void Validator(int id)
        {
            bool valid = true;

            SchemaMap map = Load(id);

            if (map == null)
            {
                Debug.Log(String.Format("[MV] MAP[{0}] Loading TEST: <color=red>FAIL</color>", id));
                valid = false;
                return;
            }

            int height = map.size.y;
            int width = map.size.x;
            int[,] itemData = new int[width, height];

            foreach (SchemaMap.SchemaMapLayer layer in map.layers)
            {
                if (layer.map != null)
                {
                    int rows = layer.map.GetLength(0);

                    // itemData is rebuilt for each grid layer. Overlaps are therefore found within
                    // a grid layer and between it and its own points, and a layer with points but
                    // no grid checks against the last grid built.
                    itemData = new int[width, rows];

                    // Rows are walked bottom-up: with 5 rows, r = 1 reads map[4], so y = 1 is the
                    // last YAML row. itemData is indexed with these 1-based coordinates shifted to
                    // 0-based.
                    for (int r = 1; r <= rows; r++)
                    {
                        if (width < layer.map[rows - r].GetLength(0))
                        {
                            Debug.Log(String.Format("[MV] MAP[{0}] SizeFit Layer[{1}] <color=red>FAIL</color> row[{3}, {2}] greater than size[{4}, {2}] ",
                                id,
                                layer.name,
                                r,
                                layer.map[rows - r].GetLength(0),
                                width));
                            valid = false;
                        }

                        // Cells beyond width are reported above and skipped here.
                        for (int c = 1; c <= width && c <= layer.map[rows - r].GetLength(0); c++)
                        {
                            int arg = layer.map[rows - r][c - 1];
                            if (arg > 0 && itemData[c - 1, r - 1] > 0)
                            {
                                Debug.Log(String.Format("[MV] MAP[{0}] Duplicated Item[{1}] <color=red>WARN</color> pos({2}, {3})",
                                    id,
                                    layer.name,
                                    c,
                                    r));
                                valid = false;
                            }
                            else
                            {
                                itemData[c - 1, r - 1] = arg;
                            }

                        }
                    }
                }

                if (layer.point != null)
                {
                    foreach (SchemaMap.SchemaMapLayerPoint point in layer.point)
                    {
                        if (width < point.x)
                        {
                            Debug.Log(String.Format("[MV] MAP[{0}] SizeFit Layer[{1}] <color=red>FAIL</color> {5}[{3}, {2}] greater than size[{4}, {2}] ",
                                id,
                                layer.name,
                                point.y,
                                point.x,
                                width,
                                point.obj));
                            valid = false;
                        }
                        if (height < point.y)
                        {
                            Debug.Log(String.Format("[MV] MAP[{0}] SizeFit Layer[{1}] <color=red>FAIL</color> {5}[{3}, {2}] greater than size[{3}, {4}] ",
                                id,
                                layer.name,
                                point.y,
                                point.x,
                                height,
                                point.obj));
                            valid = false;
                        }

                        // A point outside the grid makes the map invalid without a log line and is
                        // skipped, which keeps the indexing below in range.
                        if (point.x < 1 || point.y < 1 || point.x > itemData.GetLength(0) || point.y > itemData.GetLength(1))
                        {
                            valid = false;
                            continue;
                        }

                        if (itemData[point.x - 1, point.y - 1] > 0)
                        {
                            Debug.Log(String.Format("[MV] MAP[{0}] Duplicated Item[{1}] <color=red>WARN</color> {4}({2}, {3})",
                                  id,
                                  layer.name,
                                  point.x,
                                  point.y,
                                  point.obj));
                            valid = false;
                        }
                        else
                        {
                            // A point marks its cell with 1 regardless of its object type.
                            itemData[point.x - 1, point.y - 1] = 1;
                        }
                    }
                }
            }

            if (valid)
            {
                Debug.Log(String.Format("[MV] MAP[{0}] TEST Result:<color=green>SUCCESS</color>", id));
            }
            else
            {
                Debug.Log(String.Format("[MV] MAP[{0}] TEST Result:<color=red>FAIL</color>", id));
            }
        }
    }
}

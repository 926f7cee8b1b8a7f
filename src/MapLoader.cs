/*
 * Loads the map configuration once and wraps map selection and parsing for callers. Initialize
 * tries four sources in order and stops at the first that yields a parsed object: a config.yaml
 * under the persistent data path, a remote config file, a bundled text resource, and finally an
 * empty SchemaConfig. The result is kept in the static config shared by every caller. SelectMapId,
 * LoadContent and Load call Initialize first, so they need no separate setup. LoadFromContent and
 * GetBrickCount work only on the text or map they are given. Validator loads a map by id and logs
 * layout problems to the Unity log.
 */
using System;
using System.IO;
using YamlDotNet.Serialization;
using UnityEngine;

public class MapLoader
{
	public static SchemaConfig config = null;
	/// <summary>
	/// Set only at the end of Initialize, so the lookup chain below runs once; later calls return
	/// at once with whatever config holds.
	/// </summary>
	private static bool isInitialized = false;

	public static void Initialize()
	{
		if( isInitialized ) 
		{
			return;
		}

		// 1. load local
		try 
		{
			string filepath = System.IO.Path.Combine( UnityEngine.Application.persistentDataPath, "config.yaml");
			string configText =  File.ReadAllText( filepath );
            // A missing file throws from ReadAllText into the catch below, while unparsable YAML
            // makes ReadYAML return null; both leave config null and fall through to the remote
            // step.
            config = ReadYAML<SchemaConfig>( configText );
		} 
		catch(Exception e)
		{
			RaldaNo.Util.Log.d("Read local config fail:" + e, false);
		}

		// 2. load remote
		if( config == null ) 
		{
			// address
			string baseURL = (!UnityEngine.Debug.isDebugBuild) ? (SchemaConfig.CONFIG_REMOTE_PATH) : (SchemaConfig.CONFIG_REMOTE_PATH_TEST);
			
			// file
			string text = RaldaNo.Util.LoaderWeb.LoadTextSync(baseURL + SchemaConfig.CONFIG_FILENAME);
	            
			// Debug builds read from the test path. Only a non-null download is parsed; otherwise
			// config stays null and the bundled resource is tried next.
			if( text != null ) {
             	config = ReadYAML<SchemaConfig>( text );
			}
		}

		// 3. load ingame 
		if( config == null ) 
		{
			// Assigned before the resource check so a missing asset still leaves a config; if the
			// asset exists but fails to parse, ReadYAML returns null and step 4 replaces it.
			config = new SchemaConfig();	
			TextAsset asset =  UnityEngine.Resources.Load<TextAsset>("map/config");
			if( asset != null && asset.text != null )
	            config = ReadYAML<SchemaConfig>( asset.text );
		}

		// error check
		// 4. default
		if( config == null ) 
		{
			config = new SchemaConfig();
		}
	
		isInitialized = true;
	}


	/// <summary>
	/// Returns null for null text or when YamlDotNet throws, after logging the exception, so every
	/// caller must treat null as unparsable input. A deserializer with default settings is built on
	/// each call.
	/// </summary>
	private static T ReadYAML<T>(string text) where T : class
	{
		if( text == null ) return null;

		T data = null;
		
		System.IO.StringReader apiSchemaRoot = new System.IO.StringReader( text );
		var deserializer = new DeserializerBuilder().Build();
		
		try
		{
			data = deserializer.Deserialize<T>(apiSchemaRoot);
			apiSchemaRoot.Close();
		}
		catch(System.Exception e)
		{
			UnityEngine.Debug.Log(""+e);
		}

		return data;
	}

	//
	//	Wrapped Behavior
	//
	public static int SelectMapId()
	{
		Initialize();
		return config.SelectMapId();
	}

	public static string LoadContent(int id)
	{
		Initialize();
		return config.GetMapContent(id);
	}

	public static SchemaMap LoadFromContent(string content)
	{
		SchemaMap map = ReadYAML<SchemaMap>( content );
		if( map == null ) {
			// Fallback for map text in the older SchemaMapV00 layout: it is parsed with that type
			// and converted through the SchemaMap constructor. Null comes back only when neither
			// schema parses.
			SchemaMapV00 old = (SchemaMapV00)ReadYAML<SchemaMapV00>( content );
			if( old != null ) {
				map = new SchemaMap(old);
			}
		}
		return map;
	}

	public static SchemaMap Load(int id)
	{
		Initialize();
		// Unlike LoadFromContent, this parses only the current SchemaMap schema and returns null
		// for older map text.
		return ReadYAML<SchemaMap>( config.GetMapContent(id) );
	}

	//
	// evaluate maximum brick count from map
	//
	public static int GetBrickCount(SchemaMap map)
	{
		if( map==null ) return 0;
		int bricks = 0;
		// Only layers named "kind" are counted. Each positive cell is cast to the brick-kind enum;
		// plain bricks and the four corner variants add one, while item bricks and any other value
		// add nothing. Example: cells BRICK, BRICK, BRICK_RT and BRICK_ITEM_COIN give 3.
		foreach(var layer in map.layers) 
		{
			if( layer.name == "kind" && layer.map!=null ){
				var grid = layer.map;
				
				var rows = grid.GetLength(0);
				// The column count comes from the first row, so every row is assumed to be at
				// least that long.
				var columns = grid[0].GetLength(0);

				for( int row=0; row<rows; row++) {
					for(int column=0; column<columns; column++) {
						if( grid[row][column] > 0 ) {
							switch( (SchemaMap.SchemaMapBrickKind)grid[row][column] )
							{
								case SchemaMap.SchemaMapBrickKind.EMPTY: break;
								case SchemaMap.SchemaMapBrickKind.BRICK:
								case SchemaMap.SchemaMapBrickKind.BRICK_LB:
								case SchemaMap.SchemaMapBrickKind.BRICK_LT:
								case SchemaMap.SchemaMapBrickKind.BRICK_RB:
								case SchemaMap.SchemaMapBrickKind.BRICK_RT: 
									bricks++; break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_HORIZONTAL: break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_VERTICAL: break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_DOUBLE: break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_COIN: break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BALL: break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_RANDOM: break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOUNCE: break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_HOLE: break;
								case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOMB: break;
							}
						}
					}
				}

			}
		}
		return bricks;
	}

	// to check logical error for each maps
	public static void Validator(int id)
	{
		bool isValid = true;
		// The map's declared size bounds the point checks; each layer that has a grid gets its own
		// fresh occupancy array below.
		SchemaMap map = Load( id );
		
		if( map == null ) {
			Debug.Log( string.Format("[MV] MAP[{0}] Loading TEST: <color=red>FAIL</color>", id) );
			isValid = false;
			return;
		}

		int rows = map.size.y;
		int columns = map.size.x;
		int[,] ocupied = new int[columns, rows];

		foreach(var layer in map.layers) 
		{
			if( layer.map != null ) {
				int layerRows = layer.map.GetLength(0);
				// Reallocated for every layer with a grid, so overlap is caught within that
				// layer's cells and between them and the points of the same or following layers.
				ocupied = new int[columns, layerRows];

				// Rows are walked from the last array row upward, so row 1 is the bottom and
				// positions are 1-based: with 15 rows, row 1 reads map[14] and row 15 reads
				// map[0].
				for( int row=1; row <= layerRows; row++) {
					if( columns<layer.map[layerRows-row].GetLength(0) ) {
						 Debug.Log( string.Format("[MV] MAP[{0}] SizeFit Layer[{1}] <color=red>FAIL</color> row[{3}, {2}] greater than size[{4}, {2}] ", id, layer.name, row, layer.map[layerRows-row].GetLength(0), columns) );
						 isValid = false;
					}
					
					// Cells past the declared width were already reported above and are skipped
					// here.
					for(int column=1; column <= columns && column <= layer.map[layerRows-row].GetLength(0); column++) {
						int cell = layer.map[layerRows-row][column-1];
						// A positive cell over an occupied spot is a duplicate; otherwise the
						// cell's value, zero included, is stored.
						if( cell>0 && ocupied[column-1, row-1]>0 ) {
							 Debug.Log( string.Format("[MV] MAP[{0}] Duplicated Item[{1}] <color=red>WARN</color> pos({2}, {3})", id, layer.name, column, row) );
							 isValid = false;
						} else {
							 ocupied[column-1, row-1] = cell;
						}
					}
				}
			}

			if( layer.point != null ) {
				foreach(var point in layer.point)
				{
					if( columns<point.x ) {
						 Debug.Log( string.Format("[MV] MAP[{0}] SizeFit Layer[{1}] <color=red>FAIL</color> {5}[{3}, {2}] greater than size[{4}, {2}] ", id, layer.name, point.y, point.x, columns, point.obj) );
						 isValid = false;
					}

					if( rows<point.y ) {
						 Debug.Log( string.Format("[MV] MAP[{0}] SizeFit Layer[{1}] <color=red>FAIL</color> {5}[{3}, {2}] greater than size[{3}, {4}] ", id, layer.name, point.y, point.x, rows, point.obj) );
						 isValid = false;
					}

					// Points outside the occupancy array mark the map invalid without a further
					// log line and are not recorded.
					if( point.x < 1 || point.y < 1 || point.x > ocupied.GetLength(0) || point.y > ocupied.GetLength(1) ) {
						isValid = false;
						continue;
					}

					if( ocupied[point.x-1, point.y-1]>0 ) {
						 Debug.Log( string.Format("[MV] MAP[{0}] Duplicated Item[{1}] <color=red>WARN</color> {4}({2}, {3})", id, layer.name, point.x, point.y, point.obj) );
						 isValid = false;
					} else {
						// Points record occupancy as 1, whatever object they name.
						ocupied[point.x-1, point.y-1] = 1;
					}
				}
			}
		}

		if( isValid ) {
			Debug.Log( string.Format("[MV] MAP[{0}] TEST Result:<color=green>SUCCESS</color>", id) );
		} else {
			Debug.Log( string.Format("[MV] MAP[{0}] TEST Result:<color=red>FAIL</color>", id) );
		}
	}
}

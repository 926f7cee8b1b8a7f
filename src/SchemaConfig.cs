/*
 * Describes the map configuration read from YAML and resolves where map files come from. Each
 * Repository names a location (a folder under the persistent data path, a remote base URL or
 * bundled resources) plus an id range or list, and fetches map text by id. SchemaConfig picks the
 * first repository that actually returns a map, remembers it in activeIndex, and sends later id
 * selection and content requests to it.
 */
using System;
using RaldaNo.Util;

public class SchemaConfig
{
	/// <summary>
	/// Upper bound of the default in-game repository, so its ids run 1 to 40.
	/// </summary>
	public const int INGAME_MAPID_MAX = 40; 
	public const string CONFIG_FILENAME = "config_v2.7.0.yaml"; 

	public const string CONFIG_REMOTE_PATH = "https://sdkapi.mapserver.example:9977/";
	public const string CONFIG_REMOTE_PATH_TEST = "https://sdkapi.mapserver.example:9972/";

	//
	//	Structure
	//
	public class Repository 
	{
		public const string LOCATION_LOCAL = "local";
		public const string LOCATION_REMOTE = "remote";
		public const string LOCATION_INGAME = "ingame";

		public string location { get; set; }

		// for OPTION_LOCAL(name)
		public string path { get; set; }

		// OPTION_REMOTE(base_url)
		public string url { get; set; }

		public int [] limit { get; set; }

		public int min { get; set; }
		public int max { get; set; }

		public int SelectMapId()
		{
			int id = -1;

			// A limit list wins over min and max. Otherwise the id runs from min to max inclusive,
			// with min of 0 or below treated as 1: min 0 and max 40 give 1 to 40, since the
			// integer Random.Range excludes its upper end.
			if( limit != null ) {
				id = limit[ UnityEngine.Random.Range(0, limit.Length) ];
			} else {
				id = UnityEngine.Random.Range( (min<=0)?(1):(min), max + 1 );
			}

			return id;
		}

		//
		//	Fetch map contents 
		//
		public string GetMapContent(int mapid)
		{
			string content = null;

			// An unknown or missing location returns null.
			switch( location )
			{
				case LOCATION_LOCAL:
					content = GetContentsLocal( mapid );
					break;

				case LOCATION_REMOTE:
					content = GetContentsRemote( mapid );
					break;

				case LOCATION_INGAME:
					content = GetContentsIngame( mapid );
					break;
			}
		
			return content;
		}

		public static string GetFileName(int id)
		{
			// Zero-pads to four digits: id 7 gives abb_0007, while id 12345 stays abb_12345.
			return "abb_" + id.ToString().PadLeft(4, '0');
		}


		//
		//	FETCH CONTENTS FROM EACH LOCATION
		//
		private string GetContentsLocal(int id)
		{
			try 
			{
				string filepath = UnityEngine.Application.persistentDataPath;
				
				if( this.path!=null ) {
					filepath = System.IO.Path.Combine(filepath, this.path);
				}

				filepath = System.IO.Path.Combine( filepath, GetFileName(id) + ".yaml" );
				
				string contents = System.IO.File.ReadAllText( filepath );
			
				return contents;
			} 
			catch(Exception e)
			{
				Log.d("Read local mapfile fail:" + e, false);
			}

			return null;
		}

		private string GetContentsRemote(int id)
		{
			if( this.url != null ) {
				string file = GetFileName(id);
				// Newlines are stripped from the base URL, which must end with a separator because
				// the file name is appended directly.
				string path = this.url.Replace('\n'.ToString(), string.Empty) + file + ".yaml";
				return RaldaNo.Util.LoaderWeb.LoadTextSync( path );
			}
			return null;
		}


		private string GetContentsIngame(int id)
		{
			string file = GetFileName(id);

			UnityEngine.TextAsset text =  UnityEngine.Resources.Load<UnityEngine.TextAsset>("map/"+file);
		
			if( text != null && text.text != null )
				return text.text;

			return null;
		}

	}

	public SchemaConfig.Repository[] repository { get; set; }
	public SchemaConfigPVP pvp { get; set; }

	//
	//	Map search for initialize once
	//
	public int activeIndex = -1;
	/// <summary>
	/// Repositories are tried in order, and the first whose fetch for the chosen id returns text
	/// becomes active; that text is discarded. If none match, the list is replaced by one in-game
	/// repository, used without a fetch.
	/// </summary>
	private int  FindIdAndSetActiveIndex(int idConfirmed = -1) // -1 = random
	{
		int selectedId = -1;
		bool match = false;

		if( repository != null ) {
			for( int i = 0; i < repository.Length; i++  )
			{
				SchemaConfig.Repository repo = repository[i];
				selectedId = (idConfirmed==-1) ? ( repo.SelectMapId() ):( idConfirmed );

				string content = repo.GetMapContent(selectedId);
				if( content != null ) {
					activeIndex = i;
					match = true;
					break;
				}
			}
		}

		if( !match ) {
			repository = new SchemaConfig.Repository[1];
			repository[0] = CreateDefaultIngameFolder();

			activeIndex = 0;
			selectedId = (idConfirmed==-1) ? ( repository[0].SelectMapId() ):( idConfirmed );
		}

		return selectedId;
	}

	public int SelectMapId()
	{
		if( activeIndex != -1 ) {
			return repository[activeIndex].SelectMapId();
		}
		return FindIdAndSetActiveIndex(-1);
	}

	public string GetMapContent(int id)
	{
		if( activeIndex != -1 ) {
			return repository[activeIndex].GetMapContent(id);
		} 

		// Probing with the requested id makes the first repository holding that id active; the
		// content is then fetched a second time.
		int unused = FindIdAndSetActiveIndex(id);
		return repository[activeIndex].GetMapContent(id);
	}

	public static SchemaConfig.Repository CreateDefaultIngameFolder()
	{
		return new SchemaConfig.Repository(){ 
			location="ingame", min=1, max=INGAME_MAPID_MAX
		};	
	}
}

/*
 * Registers NUM_OF_FILES brick-art entries by id at Awake, and loads each image from Resources the
 * first time GetBrickArt asks for it. The loaded sprite, its size and its pixel array are then
 * cached on the BrickArtInfo. GetRandomBrickArt only picks an index for GetBrickArt.
 * ResizeBrickArt needs a loaded sprite and replaces the cached pixels with a bilinear rescale.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ConvertImageToBrick : MonoBehaviour {

	public static int NUM_OF_FILES = 300;

	/// <summary>
	/// brickArtIds maps a position to an id; FillInfo adds ids 0 to NUM_OF_FILES-1 in order, so
	/// position and id are equal.
	/// </summary>
	private List<int> brickArtIds = new List<int>();
	private Dictionary<int, BrickArtInfo> brickArts = new Dictionary<int, BrickArtInfo>();
	public const string DEFAULT = "default";

	public class BrickArtInfo
	{
		public int id;
		public string name;
		public int width;
		public int height;

		public UnityEngine.Color[] Pixels;
		public Sprite sprite;

		public BrickArtInfo(int _id)
		{
			this.id = _id;
		}
	}
		
	void Awake () {
		FillInfo();
	}
	

	private void LoadBrickArtFromId(BrickArtInfo info)
	{
		brickArts.Add (info.id, info);
		brickArtIds.Add (info.id);
	}

	private void FillInfo()
	{
		for (var i = 0; i < NUM_OF_FILES; i++) {
			LoadBrickArtFromId (new BrickArtInfo (i));
		}
	}

	//get
	public BrickArtInfo GetBrickArt(int stageIndex)
	{
		BrickArtInfo resInfo = null;
		if (brickArts.TryGetValue(brickArtIds[stageIndex], out resInfo))
		{
			// An index outside 0..Count-1 makes the list indexer above throw. The id is
			// zero-padded to three digits, so id 7 loads "brickart/art007".
			string strArt = "art"+resInfo.id.ToString ().PadLeft (3, '0');

			// Loading runs only while sprite is null; if Resources.Load finds nothing, the
			// textureRect read throws and is logged, and the entry comes back with a null sprite
			// and zero size, so the next call retries.
			if (resInfo.sprite == null) {
				try {
					resInfo.sprite = Resources.Load<Sprite> ("brickart/" + strArt);
					resInfo.width = (int) resInfo.sprite.textureRect.width;
					resInfo.height = (int) resInfo.sprite.textureRect.height;
					resInfo.Pixels = resInfo.sprite.texture.GetPixels ((int) resInfo.sprite.textureRect.x, (int)resInfo.sprite.textureRect.y, (int)resInfo.sprite.textureRect.width, (int)resInfo.sprite.textureRect.height);
				} catch (Exception e) {
					Debug.Log ("Fail to load BrickArt:'" + strArt + "' ex:"+e);
				}
			}
		}

		return resInfo;
	}

	public BrickArtInfo GetRandomBrickArt()
	{
		// Random.value can be exactly 1.0, so the 0.999 factor keeps the index below Count: with
		// 300 entries, 1.0 gives 299.7, truncated to 299.
		int stgIdx = (int) (UnityEngine.Random.value*0.999f * brickArtIds.Count);
		return GetBrickArt(stgIdx);
	}

	public bool ResizeBrickArt(BrickArtInfo info, int width, int height)
	{
		// Needs a sprite already loaded by GetBrickArt; the sprite's whole texture is scaled, not
		// just its textureRect, and the sprite itself is left unchanged.
		var sourceTexture = info.sprite.texture;
		var scaledTexFromSprite = ScaleTexture(sourceTexture, width, height);
		info.Pixels = scaledTexFromSprite.GetPixels (0, 0, width, height);
		info.width = width;
		info.height = height;
		return true;
	}

	private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) 
	{
		Texture2D result = new Texture2D (targetWidth, targetHeight, source.format, false);

		float increX = 1.0f / targetWidth;
		float increY = 1.0f / targetHeight;

		for (int i = 0; i < result.height; ++i) {
			for (int j = 0; j < result.width; ++j) {
				// Samples at j/width and i/height, so a 4-pixel-wide target reads u = 0, 0.25, 0.5
				// and 0.75.
				UnityEngine.Color newColor = source.GetPixelBilinear((float)j/ (float)result.width, (float)i/ (float)result.height);
				result.SetPixel(j, i,  newColor);
			}
		}

		result.Apply();
		return result;
	}

	void OnDestroy()
	{
		foreach (var imgId in brickArtIds) {
			BrickArtInfo info = null;
			if (brickArts.TryGetValue (brickArtIds [imgId], out info)) {
				if (info.sprite != null) {
				}
			}
		}
		brickArts.Clear ();
		brickArtIds.Clear ();
	}
}

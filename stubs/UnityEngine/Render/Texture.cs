// Stand-in for UnityEngine (Unity engine): Texture2D pixels (PNG decoding with StbImageSharp) and Sprite geometry.
using System;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum TextureFormat { RGBA32 = 4 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	// Pixels are stored row by row from the bottom row up, as Unity does.
	public class Texture2D : Texture
	{
		Color[] px;
		public TextureFormat format { get; private set; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// mipChain is ignored and no mip levels are kept.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width; this.height = height; format = textureFormat;
			px = new Color[width * height];
		}

		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here, whereas Unity clamps or
		/// repeats them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = px[(y + j) * width + x + i];
			return r;
		}
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * width - 0.5f, fy = v * height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(a, b, ty);
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = c; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, px, Math.Min(colors.Length, px.Length)); }
		/// <summary>
		/// Does nothing, because reads come straight from px; Unity uploads the pixels to the GPU
		/// here.
		/// </summary>
		public void Apply() { }

		// Replaces size and pixels with the decoded PNG/JPG; false when the bytes are no image.
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); } catch (Exception) { return false; }
			width = img.Width; height = img.Height;
			px = new Color[img.Width * img.Height];
			for (int y = 0; y < img.Height; y++)
				for (int x = 0; x < img.Width; x++) {
					int s = ((img.Height - 1 - y) * img.Width + x) * 4;
					px[y * img.Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
				}
			return true;
		}
		internal static Texture2D LoadFromFile(string path)
		{
			Texture2D t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
			return t.LoadImage(File.ReadAllBytes(path)) ? t : null;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public float pixelsPerUnit { get; private set; }
		Vector2 pivot;
		public Bounds bounds
		{
			get {
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 c = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(c, new Vector3(size.x, size.y, 0.2f));
			}
		}
		// pivot is normalized (0..1) here; kept in pixels.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, pivot = Vector2.Scale(pivot, rect.size), name = texture != null ? texture.name : "" };
		}
		internal static Sprite FromTexture(Texture2D t) { return t == null ? null : Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f)); }
	}
}

// Stand-in for UnityEngine (Unity engine): renderers, materials and particle systems kept as state only.
using System;

namespace UnityEngine
{
	public enum SpriteDrawMode { Simple = 0, Sliced = 1 }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; }
	}

	public class Renderer : Component
	{
		[SerializeField] int m_SortingOrder;
		[SerializeField] string m_SortingLayerName = "Default";
		[SerializeField] Material m_Material;
		bool instanced;
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		// The first read gives this renderer its own copy, as Unity does.
		public Material material
		{
			get {
				if (!instanced) { m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null); instanced = true; }
				return m_Material;
			}
			set { m_Material = value; instanced = true; }
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// World box of a local box, through position, rotation and lossyScale.
		internal Bounds WorldBounds(Bounds local)
		{
			Vector3 s = transform.lossyScale, c = local.center, e = local.extents;
			Quaternion r = transform.rotation;
			Bounds b = new Bounds(transform.position + r * Vector3.Scale(c, s), Vector3.zero);
			for (int i = 0; i < 8; i++) {
				Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				b.Encapsulate(transform.position + r * Vector3.Scale(c + corner, s));
			}
			return b;
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] SpriteDrawMode m_DrawMode;
		[SerializeField] Vector2 m_Size = Vector2.one;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public SpriteDrawMode drawMode { get { return m_DrawMode; } set { m_DrawMode = value; } }
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
		public override Bounds bounds
		{
			get {
				if (m_Sprite == null) return base.bounds;
				Bounds local = m_Sprite.bounds;
				if (m_DrawMode != SpriteDrawMode.Simple) local.size = new Vector3(m_Size.x, m_Size.y, local.size.z);
				return WorldBounds(local);
			}
		}
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[2];
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	}

	/// <summary>
	/// Empty body: none of Unity's ParticleSystem members, such as Play or emission, exist here.
	/// </summary>
	public class ParticleSystem : Component
	{
	}
}

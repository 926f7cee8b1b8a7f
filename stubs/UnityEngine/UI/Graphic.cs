// Stand-in for UnityEngine.UI (Unity UI package): Graphic, Text, Image, Shadow/Outline, CanvasScaler — state only, nothing drawn.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
	}

	public class Outline : Shadow { }

	public class CanvasScaler : UIBehaviour
	{
		public float dynamicPixelsPerUnit = 1f;
	}
}

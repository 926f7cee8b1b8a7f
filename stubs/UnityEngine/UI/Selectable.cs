// Stand-in for UnityEngine.UI (Unity UI package): Selectable, Button, Toggle, Slider, Scrollbar, InputField — state and events; the host "clicks" by invoking the events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public enum Transition { ColorTint, SpriteSwap }

		public bool interactable = true;
		public Transition transition = Transition.ColorTint;
		[SerializeField] Graphic m_TargetGraphic;

		// The editor fills the target with the object's own Graphic when the component is added.
		public Graphic targetGraphic {
			// Unity's getter returns the field as it is, but this one looks up the object's
			// Graphic whenever the field is null.
			get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn {
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable
	{
		public float minValue = 0f, maxValue = 1f;
		[SerializeField] float m_Value;
		/// <summary>
		/// Unlike Unity, setting the value raises no change event and does not round whole numbers.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, minValue, maxValue); } }
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		public SubmitEvent onEndEdit = new SubmitEvent();
		[SerializeField] string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}

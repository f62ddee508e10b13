// Stand-in for Unity's UnityEngine.UI controls and UnityEngine.Events (host engine); not Unity's code.
// Graphics hold their values; Slider, Toggle and Dropdown fire onValueChanged when their value
// changes; a Button tapped (OnPointerClick) calls its onClick listeners.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	/// <summary>
	/// Holds only the Graphic members in this stub. Unity's Image also has sprite, type and
	/// fillAmount.
	/// </summary>
	public class Image : Graphic
	{
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Button : MonoBehaviour, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>
		/// Any pointer button triggers the click here, and there is no interactable flag. Unity's
		/// Button responds only to the left button and only while interactable.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled) onClick.Invoke();
		}
	}

	public class Toggle : MonoBehaviour, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		bool m_IsOn = true;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled) isOn = !isOn;
		}
	}

	public class Slider : MonoBehaviour
	{
		public class SliderEvent : UnityEvent<float> { }

		float m_MinValue = 0f;
		float m_MaxValue = 1f;
		float m_Value = 0f;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

		/// <summary>Kept between minValue and maxValue, as Unity's slider keeps it.</summary>
		public float value { get { return m_Value; } set { Set(value); } }

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	/// <summary>
	/// This stub has no options list, so value accepts any integer. Unity's Dropdown clamps it to
	/// the indices of its options.
	/// </summary>
	public class Dropdown : MonoBehaviour
	{
		public class DropdownEvent : UnityEvent<int> { }

		int m_Value;
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		public int value
		{
			get { return m_Value; }
			set
			{
				if (m_Value == value) return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
	}
}

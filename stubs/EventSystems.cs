// Stand-in for Unity's UnityEngine.EventSystems (host engine); not Unity's code.
// Nothing is ray cast: a tap or a drag is the host calling the handlers of the target object
// with a PointerEventData filled in as Unity's event system would fill it.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IDropHandler : IEventSystemHandler
	{
		void OnDrop(PointerEventData eventData);
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		void OnEnable()
		{
			current = this;
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		/// <summary>Screen position of the pointer.</summary>
		public Vector2 position { get; set; }
		/// <summary>Movement since the last event.</summary>
		public Vector2 delta { get; set; }
		public int pointerId { get; set; }
		public InputButton button { get; set; }
		/// <summary>The object under the pointer.</summary>
		public GameObject pointerEnter { get; set; }
		/// <summary>The object that got the pointer down.</summary>
		public GameObject pointerPress { get; set; }
		/// <summary>The object being dragged.</summary>
		public GameObject pointerDrag { get; set; }
	}
}

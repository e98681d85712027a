// Stands in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem, pointer event data and handler interfaces.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return enabled && gameObject.activeInHierarchy;
		}
	}

	/// <summary>
	/// Empty here, so nothing dispatches pointer events and handlers run only when code calls them,
	/// unlike Unity.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 delta { get; set; }
		public bool dragging { get; set; }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IInitializePotentialDragHandler
	{
		void OnInitializePotentialDrag(PointerEventData eventData);
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}

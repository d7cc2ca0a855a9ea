// Stand-in for the Unity engine (UnityEngine.EventSystems): drag handler interfaces, PointerEventData, EventSystem.
namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class EventSystem : MonoBehaviour { }

	public class PointerEventData {
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position, delta, pressPosition;
	}
}

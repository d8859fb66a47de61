// Stand-in for the Unity engine (UnityEngine.EventSystems): pointer handler interfaces and the pointer data a host passes to them.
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

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    // Built and filled in by the host (no event system runs here); positions are screen pixels.
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; }
    }
}

/*
 * Lets the user drag a UI control element inside a bounding rectangle, and reports the selection
 * and the final position through EventsAgregator.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class ControlElementVisualizer : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
{
	public RectTransform borders;
	private RectTransform myRectTransform;
	private Color defaultColor;

	private Vector2 offset;
	
	void Awake()
	{
		myRectTransform = GetComponent<RectTransform>();
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
		// The offset keeps the element from jumping to the pointer. A pointer at (500,300) with
		// the element at (480,290) gives (20,10), so dragging to (600,400) places it at (580,390).
		offset = new Vector3(eventData.position.x, eventData.position.y, myRectTransform.position.z) - myRectTransform.position;
		EventsAgregator.ControlElementSelected(myRectTransform, true);
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		// Multi-touch drags are ignored, and a move that would put the element's position outside
		// borders is skipped.
		if(Input.touchCount > 1)
			return;
		if(!RectTransformUtility.RectangleContainsScreenPoint(borders,new Vector3(eventData.position.x - offset.x, eventData.position.y - offset.y)))
			return;
		myRectTransform.position = new Vector3(eventData.position.x - offset.x, eventData.position.y - offset.y);
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		offset = Vector2.zero;
		EventsAgregator.ControlElementPositionChange(myRectTransform.position);
	}
}

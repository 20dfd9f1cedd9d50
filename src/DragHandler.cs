/*
 * Base class for dragged UI elements. It receives Unity EventSystem pointer and drag callbacks and
 * forwards each one to a protected virtual hook. Subclasses override only the hooks they need.
 * Along the way it records the current DragState and the pointer positions at drag start and at
 * each drag step.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class DragHandler : MonoBehaviour ,IPointerClickHandler,IEventSystemHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerDownHandler, IPointerUpHandler
{

    [SerializeField]
    protected RectTransform dragPanel;
    [SerializeField]
    protected RectTransform BlockPanel;
    protected Camera cam;
    DragState dragState;
    Vector3 ptrDownPos;
	bool pointerUpevent;
	bool isMouseDrag;
	float timeSinceTouch;
	Vector2 dragStartPos;
	Vector2 posDelta;
	Vector2 dragEndPos;
	protected delegate void dragended();

    /// <summary>
    /// Records the state first, then runs the subclass hook.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        dragState = DragState.PointerDown;
        PointerDown(eventData);
    }
    public void OnPointerUp(PointerEventData eventData)
    {

        dragState = DragState.PointerUp;
        PointerUp(eventData);
    }
    public void
      OnPointerExit(PointerEventData eventData)
    {
            dragState = DragState.PointerDown;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
            DragEnd(eventData);
    }
    /// <summary>
    /// Overwritten on every drag step, so after the last step it holds the final pointer position.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
		dragEndPos = eventData.position;
        
        Drag(eventData);
        
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
		dragStartPos = eventData.position;
        DragStart(eventData);
    }
	public void OnPointerClick(PointerEventData eventData)
	{
		Clicked(eventData);
			}
	/// <summary>
	/// Empty by default so that overriding any hook is optional.
	/// </summary>
	protected virtual void DragStart(PointerEventData eventData)
	{}
	protected virtual void Drag(PointerEventData eventData)
	{}
	protected virtual void DragEnd(PointerEventData eventData)
	{}
	protected virtual void Clicked(PointerEventData eventData)
	{}
	protected virtual void PointerUp(PointerEventData eventData)
	{}
	protected virtual void PointerDown(PointerEventData eventData)
	{}
	protected event dragended onEndDrag;
    protected enum DragState
    {
        PointerDown,
        DragBegin,
        Dragging,
        DragEnd,
        PointerUp
    }
   
}

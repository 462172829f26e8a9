/*
 * Forwards drag events from a child inside a vertical ScrollRect, so one gesture can either scroll
 * a world's weeks or swipe between pages. Begin and end go to that ScrollRect, to the
 * HorizontalScrollSnap on the WorldsMainMenu object and to a MonoBehaviour found there. While no
 * axis is chosen, drag frames are used to pick one. After that, only the receivers for that axis
 * get OnDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class PassDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private DragState dragState;
    private DragState lastDragState;
    private ScrollRect scrollRect;
    private HorizontalScrollSnap horizontalScrollSnap;
    private const float errorRange = 10f;
	private MonoBehaviour passToMonoBehaviour;

	void Awake()
	{
		// The MonoBehaviour found here is cast to each drag interface when events are forwarded.
		passToMonoBehaviour = GameObject.Find("WorldsMainMenu").GetComponent<MonoBehaviour>();
		scrollRect = GetComponentInParent<ScrollRect>();
		horizontalScrollSnap = passToMonoBehaviour.GetComponent<HorizontalScrollSnap>();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// The axis is undecided at the start of every drag.
		dragState = DragState.UNSET;
		scrollRect.OnBeginDrag(eventData);
		horizontalScrollSnap.OnBeginDrag(eventData);
		(passToMonoBehaviour as IBeginDragHandler).OnBeginDrag(eventData);
	}

    public void OnDrag(PointerEventData eventData)
    {
        if (dragState == DragState.UNSET)
        {
            // Measured from the press point, so the decision uses the whole movement so far.
            var deltaPos = eventData.position - eventData.pressPosition;
            CalculateSwipeDirection(deltaPos.x, deltaPos.y);
        }
        else if (dragState == DragState.VERTICAL)
        {
            scrollRect.OnDrag(eventData);
        }
        else if (dragState == DragState.HORIZONTAL)
        {
            horizontalScrollSnap.OnDrag(eventData);
            (passToMonoBehaviour as IDragHandler).OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        scrollRect.OnEndDrag(eventData);
        horizontalScrollSnap.OnEndDrag(eventData);
        (passToMonoBehaviour as IEndDragHandler).OnEndDrag(eventData);
        // Kept so that an ambiguous next drag reuses this drag's axis.
        lastDragState = dragState;
    }

    /// <summary>
    /// Delta (25, 4) is horizontal because 25 &gt; 4 and 4 is within 10; (25, 15) is ambiguous and
    /// falls back to the last drag's axis; zero movement leaves UNSET so the next frame tries
    /// again.
    /// </summary>
    private void CalculateSwipeDirection(float deltaX, float deltaY)
    {
        var isHorizontal = Mathf.Abs(deltaX) > Mathf.Abs(deltaY);
        if (isHorizontal && Mathf.Abs(deltaY) <= errorRange)
        {
            if (deltaX > 0 || deltaX < 0)
            {
                dragState = DragState.HORIZONTAL;
            }
        }
        else if (!isHorizontal && Mathf.Abs(deltaX) <= errorRange)
        {
            if (deltaY > 0 || deltaY < 0)
            {
                dragState = DragState.VERTICAL;
            }
        }
        else
        {
            dragState = lastDragState;
        }
    }
}

/*
 * Forwards each pointer and drag event from Unity's EventSystem to the matching public delegate
 * field, and does nothing when that field is null. StartDragMove adds two private handlers to the
 * begin-drag and drag delegates, so that a given transform follows the pointer and keeps the
 * offset it had when the drag began. EndDragMove takes them off again. PassEvent raycasts again
 * and sends an event to the first hit object other than the current raycast target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDragBoard : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
    /// <summary>
    /// Each callback field holds a multicast delegate. Assigning with = replaces every subscriber,
    /// including the drag-move handlers, while += and -= leave the others in place.
    /// </summary>
    public delegate void EvenCallbackFun(PointerEventData eventData);
    public EvenCallbackFun clickCB;
    public EvenCallbackFun beginDragCB;
    public EvenCallbackFun endDragCB;
    public EvenCallbackFun dragCB;
    public EvenCallbackFun pointDownCB;
    public EvenCallbackFun pointUpCB;
    public EvenCallbackFun pointExitCB;
    public EvenCallbackFun pointEnterCB;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickCB != null)
        {
            clickCB.Invoke(eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (beginDragCB != null)
        {
            beginDragCB.Invoke(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragCB != null)
        {
            dragCB.Invoke(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (endDragCB != null)
        {
            endDragCB.Invoke(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointUpCB != null)
        {
            pointUpCB.Invoke(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (pointDownCB != null)
        {
            pointDownCB.Invoke(eventData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (pointExitCB != null)
        {
            pointExitCB.Invoke(eventData);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (pointEnterCB != null)
        {
            pointEnterCB.Invoke(eventData);
        }
    }

    /// <summary>
    /// Drag-move state: the pointer position and the target position at the start of a drag.
    /// BeginDragMove records both, and DragMove reads them.
    /// </summary>
    Vector2 pointDragBeginPos;
    Vector2 targetDragBeginPos;
    Transform moveTarget;
    private void DragMove(PointerEventData eventData)
    {
        // Example: the pointer starts at (100,200) and is now at (130,190), so the offset is
        // (30,-10), and a target that started at (400,300) moves to (430,290). Assigning a Vector2
        // to position sets z to 0.
        Vector2 offset = eventData.position - pointDragBeginPos;
        moveTarget.transform.position = targetDragBeginPos + offset;
    }

    private void BeginDragMove(PointerEventData eventData)
    {
        pointDragBeginPos = eventData.position;
        targetDragBeginPos = moveTarget.transform.position;
    }

    /// <summary>
    /// Call this before the drag begins, so that BeginDragMove records the start positions before
    /// DragMove uses them. Each call adds another pair of handlers, and each EndDragMove removes
    /// one pair.
    /// </summary>
    public void StartDragMove(Transform target)
    {
        moveTarget = target;
        beginDragCB += BeginDragMove;
        dragCB += DragMove;
    }

    public void EndDragMove()
    {
        dragCB -= DragMove;
        beginDragCB -= BeginDragMove;
    }

    /// <summary>
    /// 穿透“自身”
    /// 需要勾选“Raycast Target”
    /// </summary>
    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
    where T : IEventSystemHandler
    {
        //获取射线穿透的所有物体
        List<RaycastResult> results = new List<RaycastResult>();
        // RaycastAll returns its hits sorted nearest first. The loop sends the event to the first
        // hit that is not the current target and then stops, so only one object underneath
        // receives it.
        EventSystem.current.RaycastAll(data, results);
        GameObject current = data.pointerCurrentRaycast.gameObject;

        for (int i = 0; i < results.Count; i++)
        {
            if (current != results[i].gameObject)
            {
                ExecuteEvents.Execute(results[i].gameObject, data, function);
                break;
            }
        }
    }
}

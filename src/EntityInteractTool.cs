/*
 * Forwards Unity's mouse events on this object's collider (hover, press, release, enter, exit) to
 * optional callback fields, so other code can react without its own MonoBehaviour; an unset field
 * makes that event do nothing.
 */
using Alchemy;
using UnityEngine;

public class EntityInteractTool : MonoBehaviour
{
    public delegate void ColliderCallbackFun();
    public ColliderCallbackFun mouseOverCB;
    public ColliderCallbackFun mouseDownCB;
    public ColliderCallbackFun mouseUpCB;
    public ColliderCallbackFun mouseEnterCB;
    public ColliderCallbackFun mouseExitCB;

    void OnMouseOver()
    {
        if (mouseOverCB != null)
            mouseOverCB();
    }

    void OnMouseDown()
    {
        if (mouseDownCB != null)
            mouseDownCB();
    }

    void OnMouseUp()
    {
        if (mouseUpCB != null)
            mouseUpCB();
    }

    void OnMouseEnter()
    {
        if (mouseEnterCB != null)
            mouseEnterCB();
    }

    void OnMouseExit()
    {
        if (mouseExitCB != null)
            mouseExitCB();
    }
}

/*
 * Extends ScrollRect to report the normalized scroll position at the start and end of each drag
 * through optional callbacks. It also offers two snapping routines whose signatures match those
 * callbacks. Both take the content's active children laid out left to right, work out the x offset
 * that centres each one in the view, and tween the content there over 0.5 seconds with DOTween.
 * The first snaps to the child nearest the release point; the second moves at most one child from
 * where the drag began, depending on how far it went.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBetterScroll : ScrollRect
{
    public delegate void MoveCallback(Vector2 pos);
    public MoveCallback endMoveCB;
    public MoveCallback beginMoveCB;
    /// <summary>
    /// Fraction of the starting child's width a drag must exceed before the second routine steps;
    /// at 0.2, a 300-wide child needs 60 units.
    /// </summary>
    public float VAF02Param = 0.2f;

    Vector2 beginDragPos;


    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        Vector2 position = new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);

        if (endMoveCB != null)
        {
            endMoveCB(position);
        }
    }


    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        Vector2 position = new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
        // Kept for VerticalAdsorbFun02, which measures the drag from this point.
        beginDragPos = position;
        if (beginMoveCB != null)
        {
            beginMoveCB(position);
        }
    }

    public void VerticalAdsorbFun01(Vector2 pos)
    {
        float maxPos = -content.sizeDelta.x;
        // Converts normalized x into a content offset running from 0 down to minus the content
        // width.
        float dragPos = maxPos * pos.x;
        float centerOfSV = GetComponent<RectTransform>().sizeDelta.x * 0.5f;

        int contentCount = content.childCount;
        int activeCount = 0;
        List<float> pos2Dic = new List<float>();
        float totalWidth = 0;
        for (int i = 0; i < contentCount; i++)
        {
            if (content.GetChild(i).gameObject.activeInHierarchy)
            {
                var rt = content.GetChild(i).GetComponent<RectTransform>();
                // The offset that puts this child's centre at the view's centre: with a 400-wide
                // view and 100-wide children, the second child gives -100 - 50 + 200 = 50.
                float tempPos2 = -totalWidth - rt.sizeDelta.x * 0.5f + centerOfSV;
                pos2Dic.Add(tempPos2);
                totalWidth += rt.sizeDelta.x;
                activeCount++;
            }

        }

        float targetPos = 0;
        float mathMinValue = 99999;
        for (int i = 0; i < activeCount; i++)
        {
            float pTempPos = pos2Dic[i];

            if (System.MathF.Abs(dragPos - pTempPos) < mathMinValue)
            {
                mathMinValue = System.MathF.Abs(dragPos - pTempPos);
                targetPos = pTempPos;
            }
        }

        // The chosen offset is clamped to the range the content can move, 0 to minus its width.
        if (targetPos < maxPos)
        {
            targetPos = maxPos;
        }
        else if (targetPos > 0)
        {
            targetPos = 0;
        }

        content.DOLocalMoveX(targetPos, 0.5f);
    }

    public void VerticalAdsorbFun02(Vector2 pos)
    {
        float maxPos = -content.sizeDelta.x;
        float dragPos = maxPos * pos.x;
        float beginPos = maxPos * beginDragPos.x;

        float centerOfSV = GetComponent<RectTransform>().sizeDelta.x*0.5f;

        int contentCount = content.childCount;
        int activeCount = 0;
        
        List<float> posDic = new List<float>();
        List<float> widthDic = new List<float>();

        float totalWidth = 0;
        int selectIndex = 0;
        float minBeginMin = 99999;
        //刷新绝对位置的字典，和根据开始点找到的起始位置
        for (int i = 0; i < contentCount; i++)
        {
            if (content.GetChild(i).gameObject.activeInHierarchy)
            {
                var rt = content.GetChild(i).GetComponent<RectTransform>();

                float tempPos2 = -totalWidth - rt.sizeDelta.x * 0.5f + centerOfSV;
                posDic.Add(tempPos2);
                widthDic.Add(rt.sizeDelta.x);

                totalWidth += rt.sizeDelta.x;

                if (System.MathF.Abs(beginPos - tempPos2) < minBeginMin)
                {
                    minBeginMin = System.MathF.Abs(beginPos - tempPos2);
                    selectIndex = activeCount;
                }

                activeCount++;
            }
        }

        int targetIndex = selectIndex;
        // A drag that moves the content right past the threshold steps back one child, and one
        // that moves it left steps forward; the result stays between 0 and the last active child.
        if (dragPos > beginPos + widthDic[selectIndex]* VAF02Param)
        {
            targetIndex = selectIndex - 1;
            if (targetIndex < 0)
                targetIndex = 0;
        }
        else if (dragPos < beginPos- widthDic[selectIndex] * VAF02Param)
        {
            targetIndex = selectIndex + 1;
            if (targetIndex >= activeCount)
                targetIndex = activeCount-1;
        }

        content.DOLocalMoveX(posDic[targetIndex], 0.5f);//确定目标位置，移动
    }
}

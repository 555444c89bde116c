/*
 * Builds a vertical scroll list of five cells cloned from tempMap, padded by spacer objects above
 * and below, and enlarges the cell that lies at the view's centre. InitViewLogic creates the
 * cells, sizes the spacers from the scroll view's height, formats the cells, then listens to
 * scroll changes. On each change the centred index is recomputed from the content's vertical
 * offset, and cells are reformatted only when it differs from selectIndex.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UIBetterScroll;


public class LoopMapSelectViewOne : MonoBehaviour
{
    public ScrollRect scrollView;
    public GameObject tempMap;
    public Transform emptyBottom;
    public Transform emptyTop;
    List<GameObject> scrollCellList;
    int selectIndex;
    Vector2 scrollViewSize;
    /// <summary>
    /// Share of the view height taken by both spacers together, each getting half; a 500-high view
    /// gives spacers 200 high.
    /// </summary>
    float emptyPercent = 0.8f;

    void Start()
    {
        
    }

    public void InitViewLogic()
    {
        InitSV();
        FormatView();
        UpdateSV();
        scrollView.onValueChanged.AddListener(UpdateWhileDrag);
    }
    void FormatView()
    {
        tempMap.SetActive(false);
        scrollViewSize = scrollView.GetComponent<RectTransform>().sizeDelta;
        emptyBottom.GetComponent<RectTransform>().sizeDelta = new Vector2(100, scrollViewSize.y*emptyPercent*0.5f);
        emptyTop.GetComponent<RectTransform>().sizeDelta = new Vector2(100, scrollViewSize.y * emptyPercent * 0.5f);
    }

    void InitSV()
    {
        scrollCellList = new List<GameObject>();
        RectTransform rootContent = scrollView.content;
        for (int i = 0; i < 5; i++)
        {
            scrollCellList.Add(Instantiate(tempMap, rootContent));
            scrollCellList[i].gameObject.SetActive(true);
        }
        emptyBottom.SetSiblingIndex(-1);
    }

    void UpdateSV()
    {
        for(int i = 0; i < 5; i++)
        {
            if (i == selectIndex)
            {
                FormatSelectCell(scrollCellList[i].transform);
            }
            else
            {
                FormatUnSelectCell(scrollCellList[i].transform);
            }
        }
        
        // Rebuilds the content layout at once, so the changed cell heights move the following
        // cells in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollView.content);
    }

    void UpdateWhileDrag(Vector2 pos)
    {
        int localSelectIndex = GetSelectIndex();
        if (selectIndex != localSelectIndex)
        {
            selectIndex = localSelectIndex;
            UpdateSV();
        }
    }

    void AddCell()
    {

    }
    int GetSelectIndex()
    {
        // Maps the content's offset to a cell: up to moveSize the first cell stays selected, and
        // beyond it each mapNormalSize of travel, shifted by centerOffset, advances one cell. With
        // a 500-high view centerOffset is 50, so an offset of 100 gives floor((100 - 44 + 50) /
        // 34) + 1 = 4.
        float mapNormalSize = 34;
        float moveSize = 44;
        float contentPosY = scrollView.content.localPosition.y;
        float centerOffset = (scrollViewSize.y * (1-emptyPercent) * 0.5f);

        int index;
        if (contentPosY > moveSize)
        {
            index = (int)System.Math.Floor((contentPosY - moveSize + centerOffset) / mapNormalSize) + 1;
        }
        else
        {
            index = 0;
        }

        // Scrolling past the last cell keeps the last one selected.
        if(index >= scrollCellList.Count)
        {
            index = scrollCellList.Count - 1;
        }
        
        return index;
    }

    void FormatSelectCell(Transform cell)
    {
        // A selected cell is 40 high against 30 for the others, which is why the layout must be
        // rebuilt after formatting.
        cell.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
        var image = cell.Find("Image").GetComponent<Image>();
        image.rectTransform.sizeDelta = new Vector2(215, 35);
        image.color = new Color(0.929f, 0.929f, 0.929f);

    }
    void FormatUnSelectCell(Transform cell)
    {
        cell.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 30);
        var image = cell.Find("Image").GetComponent<Image>();
        image.rectTransform.sizeDelta = new Vector2(200, 30);
        image.color = new Color(0.73f, 0.73f, 0.73f);
    }
}

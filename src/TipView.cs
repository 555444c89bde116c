/*
 * Shows two kinds of tips: a single tip A that stays until the full-screen background button is
 * clicked, and tip B labels that stack at a marked position, wait, fade out and are destroyed. Tip
 * A resizes to its text and is shifted to stay within a fixed screen area. For each mark position,
 * tip B keeps its live labels and the position for the next one. That position returns to the mark
 * once every label there is gone. InitViewLogic must run before either kind is used.
 */
using Alchemy;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TipView : MonoBehaviour
{
    public RectTransform rootTipA;
    public Text textTipA;

    public RectTransform tempTipB;
    public RectTransform rootTipB;

    public Button btnClickBg;


    /// <summary>
    /// Keyed by the exact Vector3 passed as markPos, so calls share a stack only when their
    /// positions are equal.
    /// </summary>
    Dictionary<Vector3, List<RectTransform>> tipBCells;
    Dictionary<Vector3, Vector3> tipBNextPos;
    float tipBHeight;
    float tipBFloatingTime = 1.5f;
    float tipBDissipatedTime = 0.5f;

    public void InitViewLogic()
    {
        InitData();
        InitEvent();
        InitView();
    }

    void InitData()
    {
        tipBCells = new Dictionary<Vector3, List<RectTransform>>();
        tipBNextPos = new Dictionary<Vector3, Vector3>();
        tipBHeight = tempTipB.sizeDelta.y;
    }

    void InitEvent()
    {
        btnClickBg.onClick.AddListener(ClickBg);
    }

    void InitView()
    {

        tempTipB.gameObject.SetActive(false);
        btnClickBg.gameObject.SetActive(false);
        rootTipA.gameObject.SetActive(false);

    }
    public void SetTipA(string word, Vector3 pos)
    {
        rootTipA.gameObject.SetActive(true);
        textTipA.text = word;
        // The text's layout is rebuilt first so its sizeDelta already fits the new word before the
        // root copies it and the position is adjusted for that size.
        LayoutRebuilder.ForceRebuildLayoutImmediate(textTipA.rectTransform);
        rootTipA.sizeDelta = textTipA.rectTransform.sizeDelta;
        rootTipA.position = GetTipAdjustPos(pos);
        btnClickBg.gameObject.SetActive(true);
    }

    void ClickBg()
    {
        rootTipA.gameObject.SetActive(false);
        btnClickBg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps the tip 20 units inside a 1600x720 area.
    /// </summary>
    Vector3 GetTipAdjustPos(Vector3 pos)
    {

        Vector3 tipSize = rootTipA.sizeDelta;

        // pos is the tip's centre and each side is checked in turn: a 100-high tip at y = 30 has
        // its bottom at 30 - 50 - 20 = -40, so it moves up to y = 70.
        float botValue = pos.y - tipSize.y * 0.5f - 20;
        if (botValue < 0)
        {
            pos.y -= botValue;
        }

        float topValue = pos.y + tipSize.y * 0.5f + 20;
        if (topValue > 720f)
        {
            pos.y -= (topValue - 720f);
        }

        float leftValue = pos.x - tipSize.x * 0.5f - 20;
        if (leftValue < 0)
        {
            pos.x -= leftValue;
        }

        float rightValue = pos.x + tipSize.x * 0.5f + 20;
        if (rightValue > 1600f)
        {
            pos.x -= (rightValue - 1600f);
        }

        return pos;
    }

    public void AddTipB(List<string> words, Vector3 markPos, bool markPosMiddle = false)
    {

        if (!tipBNextPos.ContainsKey(markPos))
        {
            // For a middle mark the first line starts below the mark by half the stack: 3 words of
            // height 40 start 40 below, centring the stack. This applies only when no stack exists
            // at that mark.
            tipBNextPos[markPos] = markPos;
            if (markPosMiddle)
            {
                tipBNextPos[markPos] = new Vector3(markPos.x, markPos.y - ((words.Count - 1) * 0.5f) * tipBHeight);
            }
            tipBCells[markPos] = new List<RectTransform>();
        }

        for (int i = 0; i < words.Count; i++)
        {
            // The coroutine runs up to its first yield right away, so it reads the position set
            // before the increment on the next line.
            StartCoroutine(PlayTipB(words[i], markPos));

            tipBNextPos[markPos] = tipBNextPos[markPos] + new Vector3(0, tipBHeight);
        }
    }

    IEnumerator PlayTipB(string word, Vector3 markPos)
    {
        RectTransform tipRect = Instantiate(tempTipB, rootTipB);
        tipRect.gameObject.SetActive(true);
        tipBCells[markPos].Add(tipRect);
        tipRect.position = tipBNextPos[markPos];
        var text = tipRect.Find("text").GetComponent<Text>();
        text.text = word;

        yield return new WaitForSeconds(tipBFloatingTime);

        var bg = tipRect.Find("bg").GetComponent<Image>();

        text.DOFade(0, tipBDissipatedTime);
        bg.DOFade(0, tipBDissipatedTime).OnComplete(delegate {
            // When the last label at a mark is gone, the next position returns to the mark so a
            // later batch starts there again; the dictionary entries themselves stay.
            tipBCells[markPos].Remove(tipRect);
            Destroy(tipRect.gameObject);
            if (tipBCells[markPos].Count == 0)
            {
                tipBNextPos[markPos] = markPos;
            }
        });
    }
}

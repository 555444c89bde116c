/*
 * Fills an item detail panel from an Item and the config ItemSystem returns for its itemID: name,
 * description, element marks, level, quality slider, skill and effect buttons, property words,
 * tags and attribute rows. Skill and effect cells share one pooled list cloned from tempSkill, so
 * InitViewLogic must run before the first UpdateItem. That list grows on demand, and unused cells
 * are hidden. Reused buttons have their listeners replaced on each update and open tips through
 * TipSystem. After filling, the layout under rootLine is rebuilt and rootView is resized to it,
 * and SetCount reveals the count text that UpdateItem hides.
 */
using Alchemy;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemDetailView : MonoBehaviour
{
    public Text textName;
    public RectTransform rootElement;
    public Text textCount;
    public Text textQuality;
    public Text textLevel;
    public Slider sldQuality;
    public RectTransform lineSkill;
    public RectTransform rootProperty;
    public RectTransform rootTags;
    public RectTransform rootResultAttr;
    public Text textDescrip;
    public RectTransform lineAttr;
    public RectTransform rootView;
    public RectTransform rootSkill;
    public RectTransform tempSkill;
    public RectTransform rootLine;
    /// <summary>
    /// Pooled cells holding skills first and then effects; entries are created lazily and are only
    /// deactivated, never removed.
    /// </summary>
    List<RectTransform> skillCellList;

    public void InitViewLogic()
    {
        skillCellList = new List<RectTransform>();
    }

    public void UpdateItem(Item item)
    {
        Item.Config itemConfig = ItemSystem.Instance.GetItemConfig(item.itemID);

        textName.text = itemConfig.name;
        if (itemConfig.description == null)
        {
            textDescrip.text = "";
        }
        else
        {
            textDescrip.text = itemConfig.description;
        }

        foreach (Item.ElementEnum e in System.Enum.GetValues(typeof(Item.ElementEnum)))
        {
            // Element marks are children of rootElement, and each enum value's integer value is
            // its child index, so the root needs a child for every enum value.
            Transform markElement = rootElement.GetChild((int)e);
            if (item.element.Contains(e))
            {
                markElement.gameObject.SetActive(true);
            }
            else
            {
                markElement.gameObject.SetActive(false);
            }
        }
        textLevel.text = item.elementCount.ToString();

        textQuality.text = item.quality.ToString();
        UpdatePropertySLD(item.quality);
        // The count is hidden on every update; a caller that wants it calls SetCount after
        // UpdateItem.
        textCount.gameObject.SetActive(false);

        //技能
        for (int i = 0; i < item.skillDatas.Count; i++)
        {
            // A per-iteration copy, so each click closure captures its own index rather than the
            // shared loop variable, which would hold the final count by the time of the click.
            int index = i;
            if (index >= skillCellList.Count)
            {
                RectTransform cell = Object.Instantiate(tempSkill, rootSkill).GetComponent<RectTransform>();
                skillCellList.Add(cell);
            }
            skillCellList[index].gameObject.SetActive(true);
            Text textSkill = skillCellList[index].GetComponentInChildren<Text>();
            Button btn = skillCellList[index].GetComponentInChildren<Button>();
            textSkill.text = item.skillDatas[index].GetName();
            // Cells are reused across items, so old listeners are cleared first; otherwise one
            // click would open tips for earlier items too.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(delegate { TipSystem.Instance.SetTipA(item.skillDatas[index].GetDescription(), btn.transform.position); });
        }
        //效果
        for (int i = 0; i < item.effectDatas.Count; i++)
        {
            // Effects go into the pool right after the skills: with 2 skills and 3 effects,
            // effects 0, 1 and 2 fill cells 2, 3 and 4.
            int index = i + item.skillDatas.Count;
            if (index >= skillCellList.Count)
            {
                RectTransform cell = Object.Instantiate(tempSkill, rootSkill).GetComponent<RectTransform>();
                skillCellList.Add(cell);
            }
            skillCellList[index].gameObject.SetActive(true);
            Text textSkill = skillCellList[index].GetComponentInChildren<Text>();
            Button btn = skillCellList[index].GetComponentInChildren<Button>();
            textSkill.text = item.effectDatas[i].GetNameAndLevel();
            btn.onClick.RemoveAllListeners();
            // This equals i, copied per iteration for the closure in the same way as the skill
            // index.
            int effectIndex = index - item.skillDatas.Count;
            btn.onClick.AddListener(delegate { TipSystem.Instance.SetTipA(item.effectDatas[effectIndex].GetDescription(), btn.transform.position); });
        }
        // Cells left over from an earlier item with more entries are hidden.
        for (int i = item.effectDatas.Count + item.skillDatas.Count; i < skillCellList.Count; i++)
        {
            skillCellList[i].gameObject.SetActive(false);
        }

        if (item.effectDatas.Count + item.skillDatas.Count == 0)
        {
            lineSkill.gameObject.SetActive(false);
        }
        else
        {
            lineSkill.gameObject.SetActive(true);
            // Cells sit two per row, so the row count rounds half the total up: 3 entries give
            // CeilToInt(1.5) = 2 rows and a height of two cell heights plus 20.
            int lines = Mathf.CeilToInt((item.effectDatas.Count + item.skillDatas.Count) * 0.5f);
            lineSkill.sizeDelta = new Vector2(lineSkill.sizeDelta.x, lines * tempSkill.sizeDelta.y + 20);
        }

        //设置属性
        //更新属性
        for (int i = 0; i < rootProperty.childCount; i++)
        {

            Text textProperty = rootProperty.GetChild(i).GetComponentInChildren<Text>();
            Button btn = textProperty.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            // Every property slot keeps its row; slots past the item's property count get empty
            // text and no listener, since all listeners were removed above.
            if (i < item.properties.Count)
            {
                textProperty.text = item.properties[i].GetWord();
                int index = i;
                btn.onClick.AddListener(delegate { TipSystem.Instance.SetTipA(item.properties[index].GetDescription(), textProperty.rectTransform.position); });
            }
            else
                textProperty.text = "";

        }
        //设置标签
        for (int i = 0; i < rootTags.childCount; i++)
        {
            Transform markTag = rootTags.GetChild(i);
            Text text = markTag.GetComponentInChildren<Text>();
            // A tag whose integer value is 100 or more is not shown, and its slot is hidden like
            // an empty one.
            if (i < item.tags.Count && (int)item.tags[i] < 100)
            {
                markTag.gameObject.SetActive(true);
                text.text = Item.tagWordsDict[item.tags[i]];
            }
            else
            {
                markTag.gameObject.SetActive(false);
                text.text = "";
            }
        }

        //元素对应
        if(item.attributes.Count > 0)
        {
            // With attributes, the view sits at its origin and shows the attribute line; without
            // them, it moves down 50 and the line is hidden.
            rootView.localPosition = new Vector3(0, 0, 0);
            lineAttr.gameObject.SetActive(true);
            for (int i = 0; i < rootResultAttr.childCount; i++)
            {
                var rt = rootResultAttr.GetChild(i);
                if (i < item.attributes.Count)
                {
                    rt.gameObject.SetActive(true);
                    Text textName = rt.Find("textName").GetComponent<Text>();
                    Text textNum = rt.Find("textNum").GetComponent<Text>();
                    AttributeElement element = item.attributes[i];
                    textName.text = AttributeElement.AttrWordDict[element.type];
                    textNum.text = ((int)element.num).ToString();
                }
                else
                {
                    rt.gameObject.SetActive(false);
                }

            }
        }
        else
        {
            rootView.localPosition = new Vector3(0, -50, 0);
            lineAttr.gameObject.SetActive(false);
        }


        //重构布局
        LayoutRebuilder.ForceRebuildLayoutImmediate(rootLine);

        // The layout under rootLine was just rebuilt so its sizeDelta already reflects this item's
        // content; rootView takes that width and 20 more height.
        rootView.sizeDelta = new Vector2(rootLine.sizeDelta.x, rootLine.sizeDelta.y + 20);
    }

    void UpdatePropertySLD(int quality)
    {
        Image bg = sldQuality.transform.Find("Background").GetComponent<Image>();
        Image fill = sldQuality.transform.Find("Fill Area/Fill").GetComponent<Image>();
        // Quality is split into a tier (the hundreds) and progress within it: 235 gives tier 2, a
        // background colour from entry 1, a fill colour from entry 2 and a slider value of 0.35.
        int desQua = (int)Mathf.Floor(quality / 100.0f);
        float actualQua = quality % 100;
        bg.color = AlchemyLoopResultView.sldColorDict[desQua - 1];
        fill.color = AlchemyLoopResultView.sldColorDict[desQua];
        sldQuality.value = actualQua / 100.0f;
    }
    public void SetCount(int count)
    {

        // Shows the count after a fixed label; UpdateItem hides this again, so call it after each
        // update.
        textCount.text = "数量 " + count.ToString();
        textCount.gameObject.SetActive(true);
    }
}

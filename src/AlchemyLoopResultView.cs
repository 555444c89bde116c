/*
 * Shows one crafted result: name, element icons, count, quality slider, a grid of skill and effect
 * buttons with tooltips, properties, tags and attributes. InitViewLogic runs once, and
 * UpdateResult runs for each item shown. Skill cells are clones of tempSkill, reused across calls
 * and hidden when not needed. A three-state expand mode, cycled by btnExpand, changes which
 * sections show and where the property page sits, then resizes this panel to fit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class AlchemyLoopResultView : MonoBehaviour
    {
        public Text textName;
        public RectTransform rootElement;
        public Text textCount;
        public Text textQuality;
        public Text textElementCount;
        public Slider sldQuality;

        [Header("详细信息")]
        public UIBetterScroll scrollResultDetail;
        public RectTransform rootResultProperty;
        public RectTransform rootResultTag;
        public RectTransform rootResultAttr;
        public RectTransform tempSkill;
        public RectTransform rootSkill;
        public Button btnExpand;

        public RectTransform rootManyLine;
        public RectTransform lineElement;
        public RectTransform lineQuality;
        public RectTransform lineSkill;

        public RectTransform rootPropertyPage;


        /// <summary>
        /// Pool of cloned skill cells. It grows as needed and never shrinks; UpdateResult hides the
        /// unused ones.
        /// </summary>
        private List<RectTransform> skillCellList;
        /// <summary>
        /// Expand mode 0, 1 or 2; UpdateExpand applies it.
        /// </summary>
        private int expandIndex;


        /// <summary>
        /// Keyed by quality / 100. Key -1 exists because quality 0–99 gives level 0, and the
        /// background takes the level below.
        /// </summary>
        public static Dictionary<int, Color> sldColorDict = new Dictionary<int, Color>()
        {
            {-1,new Color32(132,132,132,255) },
            {0,new Color32(255,244,206,255)},
            {1,new Color32(206,253,255,255)},
            {2,new Color32(154,241,154,255)},
            {3,new Color32(241,153,154,255)},
        };

        public void InitViewLogic()
        {
            InitData();
            FormatView();
            InitEvent();

        }

        private void InitData()
        {
            skillCellList = new List<RectTransform>();
            expandIndex = 1;
        }


        private void FormatView()
        {
            scrollResultDetail.content.localPosition = Vector3.zero;
            tempSkill.gameObject.SetActive(false);
        }

        private void InitEvent()
        {
            scrollResultDetail.endMoveCB += scrollResultDetail.VerticalAdsorbFun01;
            btnExpand.onClick.AddListener(SwitchExpand);

        }

        /// <summary>
        /// Sets the scroll and mode back but does not call UpdateExpand, so the layout changes on
        /// the next UpdateResult or UpdateExpand.
        /// </summary>
        public void ResetView()
        {
            scrollResultDetail.content.localPosition = Vector3.zero;
            expandIndex = 1;
        }


        public void UpdateResult(Item item, int resultCount)
        {
            var config = ItemSystem.Instance.GetItemConfig(item.itemID);
            textName.text = config.name;
            foreach (var ele in System.Enum.GetValues(typeof(Item.ElementEnum)))
            {
                var rootEle = rootElement.GetChild((int)ele);

                if (item.element.Contains((Item.ElementEnum)ele))
                    rootEle.gameObject.SetActive(true);
                else
                    rootEle.gameObject.SetActive(false);
            }

            textElementCount.text = item.elementCount.ToString();
            textCount.text = "数量 " + resultCount.ToString();
            textQuality.text = item.quality.ToString();
            UpdatePropertySLD(item.quality);


            // Skills take cells 0 to skillCount-1; effects follow them in the loop below.
            for (int i = 0; i < item.skillDatas.Count; i++)
            {
                // Copied into a local so each tooltip closure keeps its own index.
                int index = i;
                if (index >= skillCellList.Count)
                {
                    skillCellList.Add(Instantiate(tempSkill, rootSkill).GetComponent<RectTransform>());
                }
                skillCellList[index].gameObject.SetActive(true);
                Text textSkill = skillCellList[index].GetComponentInChildren<Text>();
                Button btn = skillCellList[index].GetComponentInChildren<Button>();
                textSkill.text = item.skillDatas[index].GetName();
                // Cells are reused, so old listeners must go; otherwise one click would raise
                // tooltips for earlier items too.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(
                    () => { TipSystem.Instance.SetTipA(item.skillDatas[index].GetDescription(), btn.transform.position); });

            }

            for (int i = 0; i < item.effectDatas.Count; i++)
            {
                // Effects are placed after the skills. Example: 2 skills and 3 effects use cells
                // 2–4, and effectIndex maps these back to effects 0–2.
                int index = i + item.skillDatas.Count;
                if (index >= skillCellList.Count)
                {
                    skillCellList.Add(Instantiate(tempSkill, rootSkill).GetComponent<RectTransform>());
                }
                skillCellList[index].gameObject.SetActive(true);
                Text textSkill = skillCellList[index].GetComponentInChildren<Text>();
                Button btn = skillCellList[index].GetComponentInChildren<Button>();
                textSkill.text = item.effectDatas[i].GetNameAndLevel();
                btn.onClick.RemoveAllListeners();
                int effectIndex = index - item.skillDatas.Count;
                btn.onClick.AddListener(
                    () => { TipSystem.Instance.SetTipA(item.effectDatas[effectIndex].GetDescription(), btn.transform.position); });
            }
            // Hides pooled cells left over from a previous item that had more entries.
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
                // The cells are laid out two per row. Example: 5 entries give CeilToInt(2.5) = 3
                // rows, so the height is 3 × cell height + 20.
                int count = Mathf.CeilToInt((item.effectDatas.Count + item.skillDatas.Count) * 0.5f);
                lineSkill.sizeDelta = new Vector2(lineSkill.sizeDelta.x, count * tempSkill.sizeDelta.y + 20);
            }



            // The number of property slots is fixed by rootResultProperty's children; properties
            // past that count are not shown, and unused slots get empty text and no listener.
            for (int i = 0; i < rootResultProperty.childCount; i++)
            {
                Text textProperty = rootResultProperty.GetChild(i).GetComponentInChildren<Text>();
                Button btn = textProperty.GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                if (i < item.properties.Count)
                {
                    textProperty.text = item.properties[i].GetWord();
                    int index = i;
                    btn.onClick.AddListener(
                        () => { TipSystem.Instance.SetTipA(item.properties[index].GetDescription(), textProperty.rectTransform.position); });
                }
                else
                {
                    textProperty.text = "";
                }

            }

            for (int i = 0; i < rootResultTag.childCount; i++)
            {
                var rootTag = rootResultTag.GetChild(i);
                Text textTag = rootTag.GetComponentInChildren<Text>();
                // Tags with a value of 100 or more are hidden. Slot i always stands for tag i, so
                // a skipped tag leaves its slot hidden rather than moving later tags up.
                if (i < item.tags.Count && (int)item.tags[i] < 100)
                {
                    rootTag.gameObject.SetActive(true);
                    textTag.text = Item.tagWordsDict[item.tags[i]];
                }
                else
                {
                    rootTag.gameObject.SetActive(false);
                    textTag.text = "";
                }
            }


            for (int i = 0; i < rootResultAttr.childCount; i++)
            {
                var rootAttr = rootResultAttr.GetChild(i);
                if (i < item.attributes.Count)
                {
                    rootAttr.gameObject.SetActive(true);

                    Text name = rootAttr.Find("textName").GetComponent<Text>();
                    Text num = rootAttr.Find("textNum").GetComponent<Text>();
                    var attr = item.attributes[i];
                    name.text = AttributeElement.AttrWordDict[attr.type];
                    // The attribute value is cast to int, which drops any fraction.
                    num.text = ((int)attr.num).ToString();
                }
                else
                {
                    rootAttr.gameObject.SetActive(false);

                }
            }

            UpdateExpand();
        }

        private void UpdatePropertySLD(int quality)
        {
            Image sprColor = sldQuality.transform.Find("Background").GetComponent<Image>();
            Image fillColor = sldQuality.transform.Find("Fill Area/Fill").GetComponent<Image>();
            // Example: quality 250 gives level 2, so the background uses key 1, the fill uses key
            // 2 and the slider value is 0.5.
            int colorLevel = (int)Mathf.Floor(quality / 100f);
            float qualityDecimals = quality % 100;

            sprColor.color = sldColorDict[colorLevel - 1];
            fillColor.color = sldColorDict[colorLevel];
            sldQuality.value = qualityDecimals / 100f;
        }


        /// <summary>
        /// Cycles 1 → 2 → 0 → 1.
        /// </summary>
        private void SwitchExpand()
        {
            expandIndex++;
            if (expandIndex > 2) expandIndex = 0;
            UpdateExpand();
        }

        public void SetExpand(int expand)
        {
            expandIndex = expand;
            UpdateExpand();
        }
        /// <summary>
        /// Mode 0 hides the element line and the scroll view. Mode 1 shows both, with the property
        /// page inside the scroll content. Mode 2 moves the property page out into rootManyLine.
        /// Each mode forces a layout rebuild so rootManyLine's size is current before this panel
        /// takes that size plus 10.
        /// </summary>
        public void UpdateExpand()
        {
            if (expandIndex == 0)
            {
                lineElement.gameObject.SetActive(false);
                scrollResultDetail.gameObject.SetActive(false);
                rootPropertyPage.SetParent(scrollResultDetail.content);
                LayoutRebuilder.ForceRebuildLayoutImmediate(rootManyLine);
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(rootManyLine.sizeDelta.x, rootManyLine.sizeDelta.y + 10);


            }
            else if (expandIndex == 1)
            {
                lineElement.gameObject.SetActive(true);
                scrollResultDetail.gameObject.SetActive(true);
                rootPropertyPage.SetParent(scrollResultDetail.content);
                LayoutRebuilder.ForceRebuildLayoutImmediate(rootManyLine);
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(rootManyLine.sizeDelta.x, rootManyLine.sizeDelta.y + 10);
            }
            else if (expandIndex == 2)
            {
                lineElement.gameObject.SetActive(true);
                scrollResultDetail.gameObject.SetActive(true);
                rootPropertyPage.SetParent(rootManyLine);
                LayoutRebuilder.ForceRebuildLayoutImmediate(rootManyLine);
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(rootManyLine.sizeDelta.x, rootManyLine.sizeDelta.y + 10);
            }
        }

    }
}

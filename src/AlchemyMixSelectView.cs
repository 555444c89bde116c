/*
 * Lets the player trim an alchemy result item to at most four skills/effects and four properties
 * when it has more than four of either. The caller runs InitViewLogic once, then OpenView with an
 * item. OpenView rebuilds pooled toggle cells, sizes and places the two panels, and repaints the
 * selection state. Clicks on cells toggle indices in two selection lists, and Confirm replaces the
 * item's lists with the chosen entries before calling confirmFun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Alchemy
{
    /// <summary>
    /// 炼金合成属性选择
    /// </summary>
    public class AlchemyMixSelectView : MonoBehaviour
    {
        public RectTransform rootSkillAndEffect;
        public RectTransform part01;    //功用选择部分
        public RectTransform tempEffect;
        public RectTransform rootProperty;
        public RectTransform part02;    //特性选择部分
        public RectTransform tempProperty;
        public Button btnConfirm;
        public Text textEffectTitle;
        public Text textPropertyTitle;

        #region 私有变量
        /// <summary>
        /// The item being edited; Confirm assigns new lists to it in place, so the caller's
        /// reference sees the trimmed result.
        /// </summary>
        private Item resultItem;
        /// <summary>
        /// Cells are pooled across OpenView calls: extra cells are created on demand and surplus
        /// ones are only deactivated, never destroyed.
        /// </summary>
        private List<RectTransform> skillAndEffectCellList;
        private List<RectTransform> propertyCellList;
        /// <summary>
        /// Invoked after Confirm, and also directly from OpenView when nothing needs selecting.
        /// </summary>
        public UnityAction confirmFun;

        private bool needSelectSkillAndEffect;
        private bool needSelectProperty;

        /// <summary>
        /// Holds combined indices: skills occupy 0..skillCount-1 and effects follow them, so with 3
        /// skills and 2 effects index 4 means effectDatas[1].
        /// </summary>
        private List<int> selectSkillOrEffect;
        private List<int> selectProperty;

        /// <summary>
        /// Key 0 is the unselected cell tint and key 1 the selected tint; the update methods read
        /// only these two keys.
        /// </summary>
        public static Dictionary<int, Color> selectCellColor = new Dictionary<int, Color>
        {
            { 0, new Color32(215,215,215,255) },
            { 1, new Color32(234,236,192,255) },
        };
        #endregion

        #region 初始化
        /// <summary>
        /// Must run before OpenView, since the lists it creates are used there.
        /// </summary>
        public void InitViewLogic()
        {
            InitData();
            InitEvent();
        }

        private void InitData()
        {
            skillAndEffectCellList = new List<RectTransform>();
            propertyCellList = new List<RectTransform>();
            selectSkillOrEffect = new List<int>();
            selectProperty = new List<int>();
        }

        private void InitEvent()
        {
            btnConfirm.onClick.AddListener(Confirm);
        }

        /// <summary>
        /// Clears only the selections; pooled cells stay and are reused.
        /// </summary>
        private void ResetData()
        {
            selectSkillOrEffect.Clear();
            selectProperty.Clear();
        }
        #endregion

        #region UI接口
        public void OpenView(Item item)
        {
            ResetData();
            resultItem = item;

            // Selection is needed only above four entries; exactly four keeps everything as is.
            needSelectSkillAndEffect = resultItem.effectDatas.Count + resultItem.skillDatas.Count > 4;
            needSelectProperty = resultItem.properties.Count > 4;
            if(!needSelectSkillAndEffect && !needSelectProperty)
            {
                // Called here, and OpenView then still continues to build and lay out the view.
                confirmFun();
            }

            InitSkillAndEffect();
            InitProperty();

            InitMainView();

            UpdateSkillAndEffect();
            UpdateProperty();
        }
        #endregion

        private void InitSkillAndEffect()
        {
            if (needSelectSkillAndEffect)
            {
                part01.gameObject.SetActive(true);
            }
            else
            {
                part01.gameObject.SetActive(false);
                return;
            }

            int cellNum = resultItem.effectDatas.Count + resultItem.skillDatas.Count;
            // Skills come first in the cell order, which is why size is the skill count.
            int size = resultItem.skillDatas.Count;

            for (int i = 0; i < cellNum; i++)
            {
                if (i >= skillAndEffectCellList.Count)
                {
                    skillAndEffectCellList.Add(Instantiate(tempEffect, rootSkillAndEffect));
                }
                skillAndEffectCellList[i].gameObject.SetActive(true);
                var btn = skillAndEffectCellList[i].GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                var text = skillAndEffectCellList[i].GetComponentInChildren<Text>();
                if(i < size)
                {
                    int index = i;
                    btn.onClick.AddListener(() => { ClickSkillOrEffect(index); } );
                    text.text = resultItem.skillDatas[index].GetName();
                }
                else
                {
                    // The effect is looked up with the offset index, but the click handler gets
                    // the combined index i, matching how Confirm splits it back.
                    int index = i - size;
                    text.text = resultItem.effectDatas[index].GetNameAndLevel();
                    index = i;
                    btn.onClick.AddListener(() => { ClickSkillOrEffect(index); });
                }
            }

            if(cellNum < skillAndEffectCellList.Count)
            {
                for(int i = cellNum;i < skillAndEffectCellList.Count;i++)
                {
                    skillAndEffectCellList[i].gameObject.SetActive(false);
                }
            }

            // Two cells per row, 35 high with 2 spacing plus fixed padding; e.g. 5 cells gives 3
            // rows and 3*35+2*2+5+45 = 159.
            float line = Mathf.Ceil(cellNum * 0.5f);
            float height = line * 35 + (line - 1) * 2 + 5 + 45;
            part01.sizeDelta = new Vector2(250, height);
        }

        /// <summary>
        /// Unlike InitSkillAndEffect it does not return when hidden, so cells and part02's size are
        /// still set up.
        /// </summary>
        private void InitProperty()
        {
            if (needSelectProperty)
            {
                part02.gameObject.SetActive(true);
            }
            else
            {
                part02.gameObject.SetActive(false);
            }

            int cellNum = resultItem.properties.Count;

            for (int i = 0; i < cellNum; i++)
            {
                if (i >= propertyCellList.Count)
                {
                    propertyCellList.Add(Instantiate(tempProperty, rootProperty));
                }
                propertyCellList[i].gameObject.SetActive(true);
                var btn = propertyCellList[i].GetComponent<Button>();
                var text = propertyCellList[i].GetComponentInChildren<Text>();
                int index = i;
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => { ClickProperty(index); });
                text.text = resultItem.properties[i].GetWord();
            }

            if (cellNum < propertyCellList.Count)
            {
                for (int i = cellNum; i < propertyCellList.Count; i++)
                {
                    propertyCellList[i].gameObject.SetActive(false);
                }
            }

            // Three cells per row; 0.3333 still rounds up correctly for multiples of three, e.g.
            // 6*0.3333 = 1.9998 gives 2 rows, and 7 properties give 3 rows and 3*27+2*2+5+44 =
            // 134.
            float line = Mathf.Ceil(cellNum * 0.3333f);
            float height = line * 27 + (line - 1) * 2 + 5 + 44;
            part02.sizeDelta = new Vector2(250, height);
        }

        private void InitMainView()
        {
            if(needSelectSkillAndEffect && needSelectProperty)
            {
                // Simplifies to half of part02's height; value02 simplifies to minus half of
                // part01's height. With heights 159 and 134, part01 sits at y 67 and part02 at y
                // -79.5.
                float value01 = part02.sizeDelta.y + part01.sizeDelta.y * 0.5f - (part01.sizeDelta.y + part02.sizeDelta.y) * 0.5f;
                float value02 = part02.sizeDelta.y * 0.5f - (part01.sizeDelta.y + part02.sizeDelta.y) * 0.5f;

                part01.localPosition = new Vector3(0, value01, 0);
                part02.localPosition = new Vector3(0, value02, 0);
                // The container grows to both panel heights plus 30 padding, width fixed at 270.
                GetComponent<RectTransform>().sizeDelta = new Vector2(270, part02.sizeDelta.y + part01.sizeDelta.y + 30);
            }
            else if (needSelectSkillAndEffect)
            {
                part01.localPosition = new Vector3(0, 5, 0);
                GetComponent<RectTransform>().sizeDelta = new Vector2(270, part01.sizeDelta.y + 20);
            }
            else if (needSelectProperty)
            {
                part02.localPosition = new Vector3(0, 5, 0);
                GetComponent<RectTransform>().sizeDelta = new Vector2(270, part02.sizeDelta.y + 20);
            }
        }

        private void UpdateSkillAndEffect()
        {
            if (!needSelectSkillAndEffect)
            {
                return;
            }
            // Walks every pooled cell, including inactive ones beyond the current count, which
            // just get a tint.
            for(int i = 0;i < skillAndEffectCellList.Count;i++)
            {
                // Each cell prefab needs a child named "Image" with an Image component.
                var image = skillAndEffectCellList[i].Find("Image").GetComponent<Image>();
                if (selectSkillOrEffect.Contains(i))
                {
                    image.color = selectCellColor[1];
                }
                else
                {
                    image.color = selectCellColor[0];
                }
            }
            // The title shows how many of the four allowed slots are used.
            textEffectTitle.text = "功用 " + selectSkillOrEffect.Count.ToString() + "/4";
        }

        private void UpdateProperty()
        {
            if (!needSelectProperty)
            {
                return;
            }
            for (int i = 0; i < propertyCellList.Count; i++)
            {
                var image = propertyCellList[i].Find("Image").GetComponent<Image>();
                if (selectProperty.Contains(i))
                {
                    image.color = selectCellColor[1];
                }
                else
                {
                    image.color = selectCellColor[0];
                }
            }
            textPropertyTitle.text = "特性 " + selectProperty.Count.ToString() + "/4";
        }

        private void Confirm()
        {
            // Lists are untouched when the section was not shown, since all entries are kept.
            if (needSelectSkillAndEffect)
            {
                List<SkillData> resultSkills = new List<SkillData>();
                List<Item.EffectData> resultEffects = new List<Item.EffectData>();
                int skillCount = resultItem.skillDatas.Count;
                // Entries are added in click order, not original order, so the resulting lists
                // follow the player's selection sequence. No minimum count is checked; confirming
                // with nothing selected yields empty lists.
                foreach (var index in selectSkillOrEffect)
                {
                    // Indices at or past the skill count map back into effectDatas by subtracting
                    // skillCount.
                    if (index >= skillCount)
                    {
                        int i = index - skillCount;
                        resultEffects.Add(resultItem.effectDatas[i]);
                    }
                    else
                    {
                        resultSkills.Add(resultItem.skillDatas[index]);
                    }
                }
                resultItem.effectDatas = resultEffects;
                resultItem.skillDatas = resultSkills;
            }
            if (needSelectProperty)
            {
                List<Item.Property> resultProperties = new List<Item.Property>();
                foreach (var index in selectProperty)
                {
                    resultProperties.Add(resultItem.properties[index]);
                }
                resultItem.properties = resultProperties;
            }

            if (confirmFun != null)
            {
                confirmFun();
            }
        }

        /// <summary>
        /// Toggles the index: a second click deselects it, and a new pick is ignored once four are
        /// already chosen.
        /// </summary>
        private void ClickSkillOrEffect(int index)
        {
            if (selectSkillOrEffect.Contains(index))
            {
                selectSkillOrEffect.Remove(index);
            }
            else if(selectSkillOrEffect.Count < 4)
            {
                selectSkillOrEffect.Add(index);
            }
            UpdateSkillAndEffect();
        }

        /// <summary>
        /// Same toggle and four-item cap as ClickSkillOrEffect, applied to properties.
        /// </summary>
        private void ClickProperty(int index)
        {
            if (selectProperty.Contains(index))
            {
                selectProperty.Remove(index);
            }
            else if (selectProperty.Count < 4)
            {
                selectProperty.Add(index);
            }
            UpdateProperty();
        }
    }
}

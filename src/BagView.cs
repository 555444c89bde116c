using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    /// <summary>
    /// Bag panel: shows a bag list through a filter (a tag or a loop input limit), one cell per
    /// item cloned from tempItem, tag tabs cloned from tempSortTag and extra buttons cloned from
    /// tempExtraButton. Every index it hands out points into the filtered list.
    /// </summary>
    public class BagView : MonoBehaviour
    {
        public RectTransform tempItem;
        public RectTransform rootItem;

        public RectTransform tempSortTag;
        public RectTransform rootSortTag;

        public RectTransform tempExtraButton;
        public RectTransform rootExtraButton;

        public Button btnSelect;
        public Button btnNoItem;

        public RectTransform rootItemInfoDisplay;

        /// <summary>
        /// When on, a click adds or removes an item from the chosen items, and the extra buttons
        /// hand over the chosen indices.
        /// </summary>
        public bool canMultSelect;

        public IndexSelectFun itemClickFun;
        public IndexSelectFun tagSelectFun;
        /// <summary>
        /// btnSelect calls it with the selected index, btnNoItem with -1.
        /// </summary>
        public IndexSelectFun ItemConfirmFun;

        private List<Item> bagList;
        private List<Item> sortBagList;
        private System.Predicate<Item> sortRule;

        private Item selectItem;
        private List<Item> multSelectItemList;

        private List<RectTransform> itemCellList;

        private List<Item.TagEnum> sortTagList;
        private List<RectTransform> sortTagCellList;
        private int selectSortIndex;
        private bool sortInteract;

        public void InitViewLogic()
        {
            InitData();
            FormatView();
            InitEvent();
        }

        private void InitData()
        {
            bagList = new List<Item>();
            sortBagList = new List<Item>();
            multSelectItemList = new List<Item>();
            itemCellList = new List<RectTransform>();
            sortTagList = new List<Item.TagEnum>();
            sortTagCellList = new List<RectTransform>();
            selectSortIndex = 0;
            sortInteract = true;
        }

        private void FormatView()
        {
            tempItem.gameObject.SetActive(false);
            tempSortTag.gameObject.SetActive(false);
            tempExtraButton.gameObject.SetActive(false);
            btnSelect.transform.Find("Text").GetComponent<Text>().text = "选择";
            btnNoItem.transform.Find("Text").GetComponent<Text>().text = "无";
            btnNoItem.gameObject.SetActive(false);
        }

        private void InitEvent()
        {
            btnSelect.onClick.AddListener(() => {
                // Nothing is confirmed while no item is selected.
                if (selectItem == null) return;
                if (ItemConfirmFun != null) ItemConfirmFun(sortBagList.IndexOf(selectItem));
            });
            btnNoItem.onClick.AddListener(() => {
                if (ItemConfirmFun != null) ItemConfirmFun(-1);
            });
        }

        /// <summary>
        /// Keeps the list itself: callers change it and then call UpdateView or ClickSortTag.
        /// </summary>
        public void SetBagList(List<Item> items)
        {
            bagList = items;
            UpdateView();
        }

        /// <summary>
        /// Filters the bag again with the current filter and redraws it. The selection stays on
        /// the same items while they are still listed.
        /// </summary>
        public void UpdateView()
        {
            sortBagList.Clear();
            foreach (var item in bagList)
            {
                if (sortRule == null || sortRule(item))
                {
                    sortBagList.Add(item);
                }
            }
            if (!sortBagList.Contains(selectItem))
            {
                selectItem = null;
            }
            multSelectItemList.RemoveAll(item => !sortBagList.Contains(item));
            UpdateItemCells();
            UpdateItemInfoDisplay();
        }

        #region sort

        /// <summary>
        /// Makes one tab per tag, labelled with its word; a tab click filters by its tag.
        /// </summary>
        public void SetSortTag(List<Item.TagEnum> tags)
        {
            sortTagList = new List<Item.TagEnum>(tags);
            selectSortIndex = 0;
            for (int i = 0; i < sortTagList.Count; i++)
            {
                if (i >= sortTagCellList.Count)
                {
                    var tagCell = Instantiate(tempSortTag, rootSortTag);
                    tagCell.name = string.Format("tempSortTag ({0})", i + 1);
                    int index = i;
                    tagCell.GetComponent<Button>().onClick.AddListener(() => {
                        if (sortInteract) ClickSortTag(index);
                    });
                    sortTagCellList.Add(tagCell);
                }
                sortTagCellList[i].gameObject.SetActive(true);
                sortTagCellList[i].Find("Text").GetComponent<Text>().text = Item.tagWordsDict[sortTagList[i]];
            }
            for (int i = sortTagList.Count; i < sortTagCellList.Count; i++)
            {
                sortTagCellList[i].gameObject.SetActive(false);
            }
            UpdateSortTagView();
        }

        public void ClickSortTag(int index)
        {
            selectSortIndex = index;
            UpdateSortTagView();
            SortBagList(sortTagList[index]);
            if (tagSelectFun != null) tagSelectFun(index);
        }

        public int GetSelectSortIndex()
        {
            return selectSortIndex;
        }

        /// <summary>
        /// A new filter changes every index, so the selection is cleared.
        /// </summary>
        public void SortBagList(Item.TagEnum tag)
        {
            sortRule = item => item.tags.Contains(tag);
            ResetMultSelectIndex();
            UpdateView();
        }

        public void SortBagList(LoopInputLimit inputLimit)
        {
            sortRule = inputLimit.IsItemFit;
            ResetMultSelectIndex();
            UpdateView();
        }

        public void SetSortInteract(bool interact)
        {
            sortInteract = interact;
        }

        private void UpdateSortTagView()
        {
            for (int i = 0; i < sortTagList.Count; i++)
            {
                var text = sortTagCellList[i].Find("Text").GetComponent<Text>();
                if (i == selectSortIndex)
                {
                    text.color = new Color32(77, 77, 77, 255);
                }
                else
                {
                    text.color = new Color32(153, 153, 153, 255);
                }
            }
        }
        #endregion

        #region item

        public Item GetItemInSortBag(int index)
        {
            return sortBagList[index];
        }

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public Item GetSelectItem()
        {
            return selectItem;
        }

        public void SortBagRemoveItem(Item item)
        {
            sortBagList.Remove(item);
            multSelectItemList.Remove(item);
            if (selectItem == item)
            {
                selectItem = null;
            }
        }

        public void ResetSelectIndex()
        {
            selectItem = null;
        }

        /// <summary>
        /// Clears the chosen items and with them the selected one.
        /// </summary>
        public void ResetMultSelectIndex()
        {
            multSelectItemList.Clear();
            selectItem = null;
        }

        /// <summary>
        /// In multi-select a click adds the item to the chosen ones or takes it out again; the
        /// selected item is the last one chosen.
        /// </summary>
        private void ClickItem(int index)
        {
            var item = sortBagList[index];
            if (canMultSelect)
            {
                if (multSelectItemList.Contains(item))
                {
                    multSelectItemList.Remove(item);
                    selectItem = multSelectItemList.Count > 0 ? multSelectItemList[multSelectItemList.Count - 1] : null;
                }
                else
                {
                    multSelectItemList.Add(item);
                    selectItem = item;
                }
            }
            else
            {
                selectItem = item;
            }
            UpdateItemCells();
            UpdateItemInfoDisplay();
            if (itemClickFun != null) itemClickFun(index);
        }

        private void UpdateItemCells()
        {
            for (int i = 0; i < sortBagList.Count; i++)
            {
                if (i >= itemCellList.Count)
                {
                    var itemCell = Instantiate(tempItem, rootItem);
                    itemCell.name = string.Format("tempItem ({0})", i + 1);
                    int index = i;
                    itemCell.GetComponent<Button>().onClick.AddListener(() => { ClickItem(index); });
                    itemCellList.Add(itemCell);
                }
                itemCellList[i].gameObject.SetActive(true);
                UpdateItemInfo(itemCellList[i], sortBagList[i]);
            }
            for (int i = sortBagList.Count; i < itemCellList.Count; i++)
            {
                itemCellList[i].gameObject.SetActive(false);
            }
        }

        private void UpdateItemInfo(Transform itemRoot, Item item)
        {
            var itemConfig = ItemSystem.Instance.GetItemConfig(item.itemID);
            foreach (Item.ElementEnum elementEnum in System.Enum.GetValues(typeof(Item.ElementEnum)))
            {
                // The rootElement children follow ElementEnum's order, one child per value.
                var elementImage = itemRoot.Find("rootElement").GetChild((int)elementEnum);
                elementImage.gameObject.SetActive(item.element.Contains(elementEnum));
            }

            var textIcon = itemRoot.Find("textIcon").GetComponent<Text>();
            if (itemConfig.icon == null)
            {
                textIcon.text = "缺画";
            }
            else
            {
                textIcon.text = itemConfig.icon;
            }
            itemRoot.Find("textName").GetComponent<Text>().text = itemConfig.name;
            itemRoot.Find("textElementCount").GetComponent<Text>().text = ItemSystem.ElementCountToWord(item.elementCount);

            var textSelect = itemRoot.Find("textSelect").GetComponent<Text>();
            textSelect.text = "√";
            textSelect.gameObject.SetActive(item == selectItem || multSelectItemList.Contains(item));
        }

        /// <summary>
        /// Shows the selected item's name and description, or nothing when none is selected.
        /// </summary>
        private void UpdateItemInfoDisplay()
        {
            var textName = rootItemInfoDisplay.Find("textName").GetComponent<Text>();
            var textDescription = rootItemInfoDisplay.Find("textDescription").GetComponent<Text>();
            if (selectItem == null)
            {
                textName.text = "";
                textDescription.text = "";
                return;
            }
            var itemConfig = ItemSystem.Instance.GetItemConfig(selectItem.itemID);
            textName.text = itemConfig.name + " " + ItemSystem.ElementCountToWord(selectItem.elementCount);
            textDescription.text = itemConfig.description;
        }
        #endregion

        #region button

        public void SetBtnSelectShow(bool show)
        {
            btnSelect.gameObject.SetActive(show);
        }

        public void SetBtnNoItem(bool show)
        {
            btnNoItem.gameObject.SetActive(show);
        }

        public void SetRootItemInfoDisplayShow(bool show)
        {
            rootItemInfoDisplay.gameObject.SetActive(show);
        }

        /// <summary>
        /// The button hands over the chosen indices in multi-select and the selected index
        /// otherwise, and does nothing when no item is chosen.
        /// </summary>
        public void AddExtraButton(string key, string word, IndexSelectFun indexFun, MultIndexSelectFun multIndexFun)
        {
            var extraButton = Instantiate(tempExtraButton, rootExtraButton);
            extraButton.name = key;
            extraButton.gameObject.SetActive(true);
            var btn = extraButton.GetComponent<Button>();
            extraButton.Find("Text").GetComponent<Text>().text = word;
            btn.onClick.AddListener(() => {
                if (canMultSelect)
                {
                    List<int> indexList = new List<int>();
                    for (int i = 0; i < sortBagList.Count; i++)
                    {
                        if (multSelectItemList.Contains(sortBagList[i]))
                        {
                            indexList.Add(i);
                        }
                    }
                    if (indexList.Count > 0) multIndexFun(indexList);
                }
                else if (selectItem != null)
                {
                    indexFun(sortBagList.IndexOf(selectItem));
                }
            });
        }
        #endregion
    }
}

/*
 * Shows the map selection screen: unlocked loop maps are sorted by ID and grouped into four tabs.
 * Tab 0 holds all of them, and tabs 1 to 3 hold Equip, Supply and HalfProduct maps. InitViewLogic
 * must run once to create the lists and wire the tab buttons; OpenView then rebuilds the data, the
 * pooled scroll cells, the selection look and the tabs each time the screen opens. selectTabIndex
 * and selectIndex together pick the highlighted map, which GetSelectID returns, or -1 when the tab
 * is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class LoopMapSelectViewTwo : MonoBehaviour
    {
        public ScrollRect scrollMapSelect;
        public RectTransform tempMap;

        public RectTransform rootTab;
        public Button btnMake;
        public Button btnImprove;
        public Button btnExit;

        public DeveloperItemView developerItemView;

        public RectTransform rootTableDes;
        public Text textTableDes;

        private List<RectTransform> scrollCellList;
        /// <summary>
        /// Position of the selected map within the current tab's list, not a map ID.
        /// </summary>
        private int selectIndex;

        private Dictionary<int, ConfigLoopMap> loopMapDicts;
        private List<int> loopMapIDList;

        private List<RectTransform> tabCellList;
        /// <summary>
        /// One list of map IDs per tab, in the same order as the tab buttons.
        /// </summary>
        private List<List<int>> tabMapIDList;
        private int selectTabIndex;
        private void Update()
        {
            // Holding P shows the developer item view; OpenView hides it again.
            if (Input.GetKey(KeyCode.P))
            {
                developerItemView.gameObject.SetActive(true);
            }
        }

        public void InitViewLogic()
        {
            InitData();
            FormatView();

            InitTab();
        }

        private void InitData()
        {
            scrollCellList = new List<RectTransform>();
            loopMapIDList = new List<int>();
            tabCellList = new List<RectTransform>();
            tabMapIDList = new List<List<int>>();
            for (int i = 0; i < 4; i++)
            {
                tabMapIDList.Add(new List<int>());
            }
        }

        private void FormatView()
        {
            tempMap.gameObject.SetActive(false);
            rootTab.gameObject.SetActive(true);
            rootTableDes.gameObject.SetActive(false);
        }

        public void OpenView()
        {
            ResetData();
            InitSV();
            UpdateSV();
            UpdateFormatView();
            UpdateTab();
        }

        private void ResetData()
        {
            // Game progress is refreshed first so the unlock checks and the AfterRookie test see
            // the current state.
            GameProgressSystem.Instance.UpdateGameProgress();

            UpdateLoopMapList();
            tabMapIDList[0].Clear();
            tabMapIDList[1].Clear();
            tabMapIDList[2].Clear();
            tabMapIDList[3].Clear();
            
            // Every unlocked map goes into tab 0; a map of any type other than the three listed
            // appears only there.
            foreach (int mapID in loopMapIDList)
            {
                var loopMap = loopMapDicts[mapID];
                tabMapIDList[0].Add(mapID);
                if (loopMap.loopMapType == ConfigLoopMap.LoopMapTypeEnum.Equip)
                {
                    tabMapIDList[1].Add(mapID);
                }
                else if (loopMap.loopMapType == ConfigLoopMap.LoopMapTypeEnum.Supply)
                {
                    tabMapIDList[2].Add(mapID);
                }
                else if (loopMap.loopMapType == ConfigLoopMap.LoopMapTypeEnum.HalfProduct)
                {
                    tabMapIDList[3].Add(mapID);
                }
            }
            selectTabIndex = 0;
        }

        private void UpdateFormatView()
        {
            developerItemView.gameObject.SetActive(false);
            // The improve button only appears once the progress key AfterRookie exists.
            if (GameProgressSystem.Instance.GameProgressDict.ContainsKey("AfterRookie"))
            {
                btnImprove.gameObject.SetActive(true);
            }
            else
            {
                btnImprove.gameObject.SetActive(false);
            }
        }

        private void UpdateLoopMapList()
        {
            loopMapDicts = AlchemySystem.Instance.loopMapDicts;
            loopMapIDList.Clear();
            foreach (int id in loopMapDicts.Keys)
            {
                ConfigLoopMap loopMap = loopMapDicts[id];
                if (loopMap.mapUnlockCondition.IsUnlock())
                {
                    loopMapIDList.Add(id);
                }
            }

            // Orders map IDs ascending; an ID compared with itself gives 0.
            loopMapIDList.Sort((int x, int y) => { 
                if (x > y)
                {
                    return 1;
                }
                else if (x < y)
                {
                    return -1;
                }
                return 0;
            });
        }

        private void InitSV()
        {
            var rootContent = scrollMapSelect.content;
            // Cells are pooled: new ones are cloned only when the tab has more maps than there are
            // cells, and the extras are hidden. For example, five pooled cells with a three-map
            // tab show cells 0 to 2 and hide 3 and 4.
            for (int i = 0; i < tabMapIDList[selectTabIndex].Count; i++)
            {
                if (i >= scrollCellList.Count)
                {
                    scrollCellList.Add(Instantiate(tempMap, rootContent));
                }
                scrollCellList[i].gameObject.SetActive(true);
                InitMapCell(scrollCellList[i], i);
            }
            for (int i = tabMapIDList[selectTabIndex].Count; i < scrollCellList.Count; i++)
            {
                scrollCellList[i].gameObject.SetActive(false);
            }
        }

        private void InitMapCell(RectTransform cell, int index)
        {
            ConfigLoopMap loopMap = loopMapDicts[tabMapIDList[selectTabIndex][index]];
            // A reused cell drops the listener of its earlier setup before it gets this one.
            cell.transform.Find("btnClickBoard").GetComponent<Button>().onClick.RemoveAllListeners();
            cell.transform.Find("btnClickBoard").GetComponent<Button>().onClick.AddListener(() => {
                // index is this call's own parameter, so each cell's listener selects its own
                // position in the current tab.
                OnClickMap(index);
            });
            cell.transform.Find("textName").GetComponent<Text>().text = loopMap.loopMapName;
        }

        private void UpdateSV()
        {
            // Hidden pooled cells are formatted too; only the cell at selectIndex gets the
            // selected look.
            for (int i = 0; i < scrollCellList.Count; i++)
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
            // Forces layout so the scroll content picks up the changed cell widths at once.
            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollMapSelect.content);
            UpdateTextTable();
        }

        private void OnClickMap(int index)
        {
            selectIndex = index;
            UpdateSV();
        }

        private void FormatSelectCell(Transform cell)
        {
            // The selected cell is 110 wide against 100, with a background 5 taller, background
            // and button raised by 10, and the name placed at 25 instead of 10.
            cell.GetComponent<RectTransform>().sizeDelta = new Vector2(110, 250);
            var bg = cell.Find("bg (1)").GetComponent<RectTransform>();
            var btn = cell.Find("btnClickBoard").GetComponent<RectTransform>();
            var text = cell.Find("textName").GetComponent<RectTransform>();
            bg.sizeDelta = new Vector2(90, 235);
            bg.localPosition = new Vector2(0, 10);
            btn.sizeDelta = new Vector2(78, 200);
            btn.localPosition = new Vector2(0, 10);
            text.localPosition = new Vector2(0, 25);
        }

        private void FormatUnSelectCell(Transform cell)
        {
            cell.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 250);
            var bg = cell.Find("bg (1)").GetComponent<RectTransform>();
            var btn = cell.Find("btnClickBoard").GetComponent<RectTransform>();
            var text = cell.Find("textName").GetComponent<RectTransform>();
            bg.sizeDelta = new Vector2(90, 230);
            bg.localPosition = new Vector2(0, 0);
            btn.sizeDelta = new Vector2(78, 200);
            btn.localPosition = new Vector2(0, 0);
            text.localPosition = new Vector2(0, 10);
        }

        private void UpdateTextTable()
        {
            // The description box takes the text's width plus 30 at a fixed height of 40, and is
            // hidden when the tab has no maps.
            if (tabMapIDList[selectTabIndex].Count > 0)
            {
                rootTableDes.gameObject.SetActive(true);
                textTableDes.text = loopMapDicts[tabMapIDList[selectTabIndex][selectIndex]].description;
                LayoutRebuilder.ForceRebuildLayoutImmediate(textTableDes.rectTransform);
                rootTableDes.sizeDelta = new Vector2(textTableDes.rectTransform.sizeDelta.x + 30, 40);
            }
            else
            {
                rootTableDes.gameObject.SetActive(false);
            }
        }

        public int GetSelectIndex()
        {
            return selectIndex;
        }

        public int GetSelectID()
        {
            // Returns the map ID, not the position; -1 means the current tab is empty.
            if (tabMapIDList[selectTabIndex].Count > 0)
            {
                return tabMapIDList[selectTabIndex][selectIndex];
            }
            return -1;
        }

        private void UpdateTab()
        {
            for (int i = 0; i < tabCellList.Count; i++)
            {
                var text = tabCellList[i].GetComponentInChildren<Text>();
                var image = tabCellList[i].GetComponent<Image>();
                // The selected tab is drawn wider (80 against 60) with a dark background and light
                // text; the others get the reverse colours.
                if (i == selectTabIndex)
                {
                    tabCellList[i].sizeDelta = new Vector2(80, 52.5f);
                    image.color = new Color32(80, 80, 80, 255);
                    text.color = new Color32(191, 191, 191, 255);
                }
                else
                {
                    tabCellList[i].sizeDelta = new Vector2(60, 52.5f);
                    image.color = new Color32(153, 153, 153, 255);
                    text.color = new Color32(76, 76, 76, 255);
                }
            }
        }

        private void InitTab()
        {
            for (int i = 0; i < rootTab.childCount; i++)
            {
                tabCellList.Add(rootTab.GetChild(i).GetComponent<RectTransform>());
                var btnSwitchTab = tabCellList[i].GetComponent<Button>();
                // The loop counter is copied so each listener keeps its own tab index instead of
                // sharing the counter's final value.
                int index = i;
                btnSwitchTab.onClick.AddListener(() => {
                    selectTabIndex = index;
                    // Switching tabs resets the selection to the first map and rebuilds the cells
                    // for the new tab before restyling them.
                    selectIndex = 0;
                    UpdateTab();
                    InitSV();
                    UpdateSV();
                });
            }
        }
    }
}

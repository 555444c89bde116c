/*
 * Runs the exploration screen: a ring of eight checkpoint markers slides left as time passes, and
 * three party panels show names, six equipment slots, health and supply counts. A bag popup lets
 * items be discarded, and a tip panel offers event choices with a ten-second auto-select
 * countdown. InitViewLogic must run once before any other public method, because it creates the
 * lists and clones the markers. ResetMap binds the markers to map distances, UpdateExploration
 * places them each tick, and CheckNextPoint recycles the passed marker further ahead. Opening the
 * bag or the skill settings pauses exploration through ExplorationSystem.Instance, and closing
 * them resumes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class ExplorationMapView : MonoBehaviour
    {
        public RectTransform tempCheckPoint;
        public RectTransform rootCheckPoint;
        public RectTransform rootMembers;

        public Button btnExit;
        public Button btnBag;
        public Button btnStop;

        public RectTransform rootBag;
        public Button btnBagBG;
        public BagView bagView;
        public Button btnConfirm;

        public Text textHeadTip;

        public RectTransform rootTipBtn;
        public Text textTipTitle;
        public Text textTipContent;
        public RectTransform rootTipText;
        public RectTransform tipView;
        public RectTransform rootTip;

        public AutoSkillSettingView autoSkillSettingView;
        public Button btnAutoSkillSetting;

        public Text textTipCountDown;

        /// <summary>
        /// Horizontal offset added to every marker position; with a spacing of 240, the leftmost
        /// marker moves from -190 to -430 as its segment elapses.
        /// </summary>
        private float deltaPosX = -430f;

        private Dictionary<RectTransform, int> checkPointDistanceDict;
        /// <summary>
        /// Pool of eight marker clones used as a ring; nextCheckPointIndex is the marker currently
        /// leftmost.
        /// </summary>
        private List<RectTransform> checkPointList;

        private int nextCheckPointIndex;

        private float normalCheckTime;
        /// <summary>
        /// Map distance the next recycled marker will be bound to; after ResetMap it is one
        /// interval past the last marker's distance.
        /// </summary>
        private int nextCheckPointBindDistance;
        private int checkPointInterval;

        private List<Text> textNameList;
        private List<List<Transform>> rootEquipItemList;
        private List<List<Text>> supplyNumberList;
        private List<UIMultiSlider> bloodLineList;
        private List<Text> textBloodList;
        private List<Adventurer> adventurers;

        /// <summary>
        /// Set by ExplorationEnd and cleared by ResetMap; while set, clicking the bag backdrop does
        /// not close the bag.
        /// </summary>
        private bool isEnd;

        private List<Button> tipBtnList;

        /// <summary>
        /// While true, Update ticks the countdown each frame, and autoSelectWaitTime holds the
        /// seconds left.
        /// </summary>
        private bool autoSelectCD;
        private float autoSelectWaitTime;

        private void Update()
        {
            if (autoSelectCD)
            {
                UpdateEventAutoSelectCountdown();
            }
        }

        #region init

        public void InitViewLogic()
        {
            // InitData must come before FormatView, because FormatView adds clones to the list
            // InitData creates.
            InitData();
            FormatView();
            InitEvent();
            InitChildView();
        }

        private void InitData()
        {
            checkPointDistanceDict = new Dictionary<RectTransform, int>();
            checkPointList = new List<RectTransform>();
        }

        private void FormatView()
        {
            // The template is shown only while cloning, so the clones copy an active state while
            // the template itself ends up hidden.
            tempCheckPoint.gameObject.SetActive(true);
            for (int i = 0; i < 8; i++)
            {
                checkPointList.Add(Instantiate(tempCheckPoint, rootCheckPoint));
            }
            tempCheckPoint.gameObject.SetActive(false);
            rootTip.gameObject.SetActive(false);
            textTipCountDown.gameObject.SetActive(false);
        }

        private void InitEvent()
        {
            btnExit.onClick.AddListener(ExplorationEnd);
            // Stop toggles pausing; confirm ends the run and is only shown once ExplorationEnd has
            // opened the bag.
            btnStop.onClick.AddListener(ExplorationSystem.Instance.SwitchStopExplorating);
            btnBag.onClick.AddListener(ShowBagView);
            btnBagBG.onClick.AddListener(HideBagView);
            btnConfirm.onClick.AddListener(ExplorationSystem.Instance.EndExploration);
            // Opening skill settings pauses the run; the CloseViewCB registered in InitChildView
            // resumes it.
            btnAutoSkillSetting.onClick.AddListener(() => {
                ExplorationSystem.Instance.StopExplorating();
                autoSkillSettingView.OpenView();
            });
        }
        
        private void InitChildView()
        {
            InitAdventurerUIView();
            InitBagView();
            InitTipView();
            autoSkillSettingView.InitViewLogic();
            autoSkillSettingView.SetTotalBG(true);
            autoSkillSettingView.gameObject.SetActive(false);
            autoSkillSettingView.SetSwitchBtn(true);
            autoSkillSettingView.CloseViewCB += () => {
                ExplorationSystem.Instance.ContinueExplorating();
            };
        }

        #endregion

        #region shade

        public void OpenView()
        {
            // Each opening starts with the bag and countdown hidden and the bag contents
            // refreshed.
            textTipCountDown.gameObject.SetActive(false);
            rootBag.gameObject.SetActive(false);
            bagView.UpdateView();
        }

        public void ResetMap()
        {
            isEnd = false;

            checkPointDistanceDict.Clear();
            nextCheckPointIndex = 0;

            // Timing and spacing are copied from ExplorationSystem here, so later changes there
            // only take effect on the next ResetMap.
            normalCheckTime = ExplorationSystem.Instance.NormalCheckTime;
            checkPointInterval = ExplorationSystem.Instance.MapCheckInterval;
            nextCheckPointBindDistance = ExplorationSystem.Instance.NextCheckPointDistance;
            // Binds the eight markers to consecutive distances. For example, a first distance of
            // 10 and an interval of 5 give 10, 15, ... 45, leaving nextCheckPointBindDistance at
            // 50.
            for (int i = 0; i < checkPointList.Count; i++)
            {
                BindCheckPoint(i, nextCheckPointBindDistance);
                nextCheckPointBindDistance += checkPointInterval;
            }
        }

        public void UpdateExploration(float passTime)
        {
            // Maps the time elapsed in the current segment to the leftmost marker's x. At passTime
            // 0 it is 240 - 430 = -190, and when passTime reaches normalCheckTime it is -430, so
            // markers move left by one spacing per segment.
            float posX = normalCheckTime - passTime;
            posX = posX / normalCheckTime * 240f + deltaPosX;
            // Walks the ring from nextCheckPointIndex with wraparound (a start of 3 gives 3 to 7,
            // then 0 to 2), placing each marker 240 to the right of the previous one and showing
            // it.
            for (int i = nextCheckPointIndex; i < nextCheckPointIndex + checkPointList.Count; i++)
            {
                int curIndex = i;
                if (curIndex >= checkPointList.Count)
                {
                    curIndex -= checkPointList.Count;
                }
                checkPointList[curIndex].localPosition = new Vector3(posX, 0f, 0f);
                checkPointList[curIndex].gameObject.SetActive(true);
                posX += 240f;
            }
        }

        public void CheckNextPoint()
        {
            // Rebinds the marker that was leftmost to the distance beyond the rightmost one, then
            // advances the ring start so that marker is placed last. Continuing the example,
            // marker 0 becomes distance 50 and the start moves to 1.
            BindCheckPoint(nextCheckPointIndex, nextCheckPointBindDistance);
            nextCheckPointIndex++;
            nextCheckPointBindDistance += checkPointInterval;
            if (nextCheckPointIndex >= checkPointList.Count)
            {
                nextCheckPointIndex = 0;
            }
        }

        private void BindCheckPoint(int checkPointIndex, int distance)
        {
            // When the system has no checkpoint recorded at this distance, GenerateCheckPoint is
            // called before the icon is read.
            if (!ExplorationSystem.Instance.CurMapCheckPoint.ContainsKey(distance))
            {
                ExplorationSystem.Instance.GenerateCheckPoint();
            }
            // Each marker clone needs a child named textIcon carrying a Text component.
            var textIcon = checkPointList[checkPointIndex].Find("textIcon").GetComponent<Text>();
            textIcon.text = ExplorationSystem.Instance.GetDisplayIcon(distance);
            // The marker stays hidden until the next UpdateExploration places and shows it.
            checkPointList[checkPointIndex].gameObject.SetActive(false);
        }

        public void UpdateHeadTip(string word)
        {
            textHeadTip.text = word;
        }

        public void UpdateStopBtn(bool isStop)
        {   
            // The button shows one of two labels, depending on whether the run is currently
            // stopped.
            btnStop.GetComponentInChildren<Text>().text = isStop ? "走" : "停";
        }
        #endregion

        #region adventurer ui
        private void InitAdventurerUIView()
        {
            textNameList = new List<Text>();
            rootEquipItemList = new List<List<Transform>>();
            supplyNumberList = new List<List<Text>>();
            bloodLineList = new List<UIMultiSlider>();
            textBloodList = new List<Text>();

            // Expects rootMembers to have at least three children, each holding textName,
            // rootEquip (1) to rootEquip (6) with tempItem and textNum inside, bloodLine and
            // textBlood. Index i in every list refers to the same party member.
            for (int i = 0; i < 3; i++)
            {
                var rootAdven = rootMembers.GetChild(i);
                textNameList.Add(rootAdven.Find("textName").GetComponent<Text>());
                rootEquipItemList.Add(new List<Transform>());
                supplyNumberList.Add(new List<Text>());
                for (int j = 0; j < 6; j++)
                {
                    var rootEquip = rootAdven.Find(string.Format("rootEquip ({0})", j + 1));
                    rootEquipItemList[i].Add(rootEquip.Find("tempItem"));
                    supplyNumberList[i].Add(rootEquip.Find("textNum").GetComponent<Text>());
                }
                bloodLineList.Add(rootAdven.Find("bloodLine").GetComponent<UIMultiSlider>());
                textBloodList.Add(rootAdven.Find("textBlood").GetComponent<Text>());
            }
        }

        public void InitAdventurerData(List<Adventurer> adventurers)
        {
            // The list reference is kept so UpdateAdventurerData can redraw health later without
            // arguments.
            this.adventurers = adventurers;
            for (int i = 0; i < adventurers.Count; i++)
            {
                InitAdventurerData(adventurers[i], i);
            }
            UpdateAdventurerData();
        }

        private void InitAdventurerData(Adventurer adventurer, int index)
        {
            textNameList[index].text = adventurer.charName;
            // Each adventurer's equipList is read at indices 0 to 5, one per slot; a null entry
            // hides that slot's item view.
            for (int i = 0; i < 6; i++)
            {
                UpdateItemInfo(rootEquipItemList[index][i], adventurer.equipList[i]);
            }
        }

        public void UpdateAdventurerData()
        {
            for (int i = 0; i < adventurers.Count; i++)
            {
                UpdateAdventurerData(adventurers[i], i);
            }
        }

        private void UpdateAdventurerData(Adventurer adventurer, int index)
        {
            // Bar value 1 gets the health fraction, and the text truncates both numbers, e.g. 37.8
            // of 50 shows as 37/50.
            bloodLineList[index].SetBarValue(1, adventurer.attribute.health / adventurer.attribute.maxHealth);
            textBloodList[index].text = ((int)(adventurer.attribute.health)).ToString() + "/" + ((int)(adventurer.attribute.maxHealth)).ToString();
            for (int i = 0; i < 6; i++)
            {
                var item = adventurer.equipList[i];
                var tempElementCount = rootEquipItemList[index][i].Find("textElementCount").GetComponent<Text>();
                // A slot shows either its item's effect number or its element count: a null item,
                // or a null or empty effect word, falls back to the element count inside the item
                // view.
                if (item == null || item.GetEffectNumWord() == null || item.GetEffectNumWord() == "")
                {
                    supplyNumberList[index][i].gameObject.SetActive(false);
                    tempElementCount.gameObject.SetActive(true);
                }
                else
                {
                    supplyNumberList[index][i].gameObject.SetActive(true);
                    supplyNumberList[index][i].text = item.GetEffectNumWord();
                    tempElementCount.gameObject.SetActive(false);
                }
            }
        }

        private void UpdateItemInfo(Transform itemRoot, Item item)
        {
            if (item == null)
            {
                itemRoot.gameObject.SetActive(false);
                return;
            }
            itemRoot.gameObject.SetActive(true);
            var itemConfig = ItemSystem.Instance.GetItemConfig(item.itemID);
            // Child n of rootElement stands for the element whose enum value is n, so their order
            // must match the enum; each child is shown only if the item has that element.
            foreach (Item.ElementEnum elementEnum in System.Enum.GetValues(typeof(Item.ElementEnum)))
            {
                var elementImage = itemRoot.transform.Find("rootElement").GetChild((int)elementEnum);
                if (item.element.Contains(elementEnum))
                {
                    elementImage.gameObject.SetActive(true);
                }
                else
                {
                    elementImage.gameObject.SetActive(false);
                }
            }

            var textIcon = itemRoot.transform.Find("textIcon").GetComponent<Text>();
            string icon = itemConfig.icon;
            // Items whose config has no icon show a fixed placeholder label instead.
            if (icon == null)
            {
                textIcon.text = "缺画";
            }
            else
            {
                textIcon.text = icon;
            }
            var textElementCount = itemRoot.transform.Find("textElementCount").GetComponent<Text>();
            textElementCount.text = ItemSystem.ElementCountToWord(item.elementCount);
        }
        #endregion

        #region bag
        private void InitBagView()
        {
            bagView.InitViewLogic();
            bagView.SetBagList(ExplorationSystem.Instance.GetExplorationBag());
            bagView.canMultSelect = true;
            bagView.SetBtnSelectShow(false);
            // The extra discard button sends single clicks and multi-select index lists to the two
            // RemoveItemIndex overloads.
            bagView.AddExtraButton("Delt", "弃", RemoveItemIndex, RemoveItemIndex);

            rootBag.gameObject.SetActive(false);
            btnConfirm.gameObject.SetActive(false);
        }

        private void ShowBagView()
        {
            // Opening the bag pauses the run and hides confirm, which belongs only to the
            // end-of-run bag.
            ExplorationSystem.Instance.StopExplorating();
            btnConfirm.gameObject.SetActive(false);
            rootBag.gameObject.SetActive(true);
        }

        private void HideBagView()
        {
            // After the run has ended the bag stays open until confirm is pressed, so a backdrop
            // click is ignored and exploration is not resumed.
            if (isEnd)
            {
                return;
            }
            ExplorationSystem.Instance.ContinueExplorating();
            rootBag.gameObject.SetActive(false);
        }

        private void RemoveItemIndex(int index)
        {
            // Out-of-range indices are ignored.
            if (index < 0 || index >= ExplorationSystem.Instance.GetExplorationBag().Count)
            {
                return;
            }
            ExplorationSystem.Instance.GetExplorationBag().RemoveAt(index);
            bagView.UpdateView();
        }

        private void RemoveItemIndex(List<int> indexList)
        {
            // Items are collected before any removal because removing by index would shift later
            // indices; removing index 1 first would move the item at index 3 to index 2. Each
            // collected item is then removed by reference.
            List<Item> itemList = new List<Item>();
            foreach (var index in indexList)
            {
                itemList.Add(ExplorationSystem.Instance.GetExplorationBag()[index]);
            }
            foreach (var item in itemList)
            {
                ExplorationSystem.Instance.GetExplorationBag().Remove(item);
            }
            // Multi-select state is cleared since the remembered indices no longer match the
            // shortened bag.
            bagView.ResetMultSelectIndex();
            bagView.UpdateView();
        }

        public void UpdateBagView()
        {
            bagView.UpdateView();
        }

        #endregion

        #region exploration end
        public void ExplorationEnd()
        {
            // Marks the run ended, pauses it and opens the bag with confirm, whose handler calls
            // EndExploration.
            isEnd = true;
            ExplorationSystem.Instance.StopExplorating();
            btnConfirm.gameObject.SetActive(true);
            rootBag.gameObject.SetActive(true);
        }
        #endregion

        #region tip view

        private void InitTipView()
        {
            tipBtnList = new List<Button>();
            // Every child of rootTipBtn must carry a Button; their order gives the indices
            // SetTipButton uses.
            for (int i = 0; i < rootTipBtn.childCount; i++)
            {
                tipBtnList.Add(rootTipBtn.GetChild(i).GetComponent<Button>());
            }
        }

        public void HideAllTipButton()
        {
            foreach (var btn in tipBtnList)
            {
                btn.gameObject.SetActive(false);
            }
        }

        public void SetTipButton(int index, bool active, string word, UnityEngine.Events.UnityAction unityAction = null)
        {
            // Indices past the last button are ignored.
            if (index >= tipBtnList.Count)
            {
                return;
            }
            tipBtnList[index].gameObject.SetActive(active);
            // Old listeners are cleared so a button reused for a new event does not also fire the
            // previous choice; with no action given, the button only shows its label.
            tipBtnList[index].onClick.RemoveAllListeners();
            tipBtnList[index].GetComponentInChildren<Text>().text = word;
            if (unityAction != null)
            {
                tipBtnList[index].onClick.AddListener(unityAction);
            }
        }

        public void SetTipTitleAndContent(string title, string content)
        {
            textTipTitle.text = title;
            textTipContent.text = content;
            FormatTipView();
        }

        private void FormatTipView()
        {
            // Layout is rebuilt at once so the content's sizeDelta already reflects the new text.
            // For example, content 100 high gives a 470 by 155 text box and a 500 by 175 panel.
            LayoutRebuilder.ForceRebuildLayoutImmediate(textTipContent.rectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(rootTipText);
            float height = textTipContent.rectTransform.sizeDelta.y + 55;
            rootTipText.sizeDelta = new Vector2(470, height);
            tipView.sizeDelta = new Vector2(500, height + 20);
        }

        public void ShowTipView()
        {
            rootTip.gameObject.SetActive(true);
        }

        public void HideTipView()
        {
            rootTip.gameObject.SetActive(false);
            // Hiding the tip also stops any running auto-select countdown.
            autoSelectCD = false;
        }

        public void StartEventAutoSelectCountdown()
        {
            autoSelectCD = true;
            autoSelectWaitTime = 10f;
            textTipCountDown.gameObject.SetActive(true);
        }

        public void UpdateEventAutoSelectCountdown()
        {
            autoSelectWaitTime -= Time.deltaTime;
            // The label shows the whole seconds left, truncated, so 9.7 shows 9 and the final
            // fraction of a second shows 0.
            textTipCountDown.text = "自动选择 " + ((int)(autoSelectWaitTime)).ToString();
            // When time runs out, the system picks automatically once; clearing autoSelectCD stops
            // Update from calling this again.
            if (autoSelectWaitTime <= 0f)
            {
                textTipCountDown.gameObject.SetActive(false);
                ExplorationSystem.Instance.RunAutoEventSelect();
                autoSelectCD = false;
            }
        }
        #endregion
    }
}

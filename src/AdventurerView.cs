/*
 * Drives the team screen for three characters with six equipment slots each. InitViewLogic first
 * initialises the child views, then builds per-slot lookups from named children under rootTeam and
 * wires every button. A click on an empty slot opens the bag filtered for that slot; a click on a
 * filled slot opens a small menu to change the item or view its details. Confirming in the bag
 * equips or removes the item through ExplorationSystem. UpdateTeam then redraws every slot from
 * ExplorationSystem's state, so this view keeps no equipment data of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Alchemy.Item;

namespace Alchemy
{
    public class AdventurerView : MonoBehaviour
    {
        [Header("存档界面")]
        public BagView bagView;
        public RectTransform rootTeam;
        public RectTransform rootBag;
        public RectTransform rootExploring;
        public Button btnSend;
        public Button btnExit;
        public Button btnBagBG;

        [Header("地图选择")]
        public MapSelectView mapSelectView;

        [Header("人物信息查看")]
        public RectTransform rootDetail;
        public Button btnDetailBG;
        public TeamMemberInfoView teamMemberInfoView;
        public AdventurerFormationView adventurerFormationView;
        public Button btnFormation;

        [Header("装备菜单")]
        public RectTransform rootMenu;
        public RectTransform rootEquipMenu;
        public Button btnMenuBG;
        public Button btnEquipChange;
        public Button btnEquipDetail;

        public RectTransform rootEquipDetail;
        public Button btnEquipDetailBG;
        public ItemDetailView itemDetailView;


        [Header("更多")]
        public AutoSkillSettingView autoSkillSettingView;
        public Button btnAutoSkillSetting;


        /// <summary>
        /// Invoked by every slot button that InitTeam creates, with the character and slot index;
        /// InitEvent subscribes OnClickEquip to it.
        /// </summary>
        public DoubleIndexSelectFun EquipClickFun;

        /// <summary>
        /// Keyed by character index (0–2) and then slot index (0–5), like the two dictionaries
        /// below. InitData creates the outer entries and InitTeam fills the inner ones.
        /// </summary>
        private Dictionary<int, Dictionary<int, Transform>> equipCellDict;
        private Dictionary<int, Dictionary<int, Text>> supplyNumDict;
        private Dictionary<int, Dictionary<int, Transform>> addImageDict;
        /// <summary>
        /// The slot the bag is currently choosing for. OpenEquipSelectView sets it and
        /// BagItemConfirmSelect reads it when the choice is confirmed.
        /// </summary>
        private int curCharIndex;
        private int curEquipIndex;

        /// <summary>
        /// Tag filters handed to bagView.SetSortTag: slot 5 uses the supply list, slot 2 the equip
        /// list, and every other slot the finished-product list.
        /// </summary>
        private List<TagEnum> equipTag = new List<TagEnum>() { TagEnum.Equip };
        private List<TagEnum> supplyTag = new List<TagEnum>() { TagEnum.Supply };
        private List<TagEnum> totalTag = new List<TagEnum>() { TagEnum.FinishedProduct };

        /// <summary>
        /// The filled slot whose change/detail menu is open. OnClickEquip sets it, and the menu
        /// buttons in InitEvent read it.
        /// </summary>
        private int selectCharIndex;
        private int selectEquipIndex;


        /// <summary>
        /// The order matters: InitData must create the dictionaries before InitTeam fills them, and
        /// UpdateTeam needs those filled dictionaries.
        /// </summary>
        public void InitViewLogic()
        {
            InitChildView();
            InitData();
            InitEvent();
            FormatView();
            InitTeam();
            UpdateTeam();

        }

        private void InitData()
        {
            equipCellDict = new Dictionary<int, Dictionary<int, Transform>>();
            supplyNumDict = new Dictionary<int, Dictionary<int, Text>>();
            addImageDict = new Dictionary<int, Dictionary<int, Transform>>();
            // Three characters, matching the outer loops in InitTeam and UpdateTeam.
            for (int i = 0; i < 3; i++)
            {
                equipCellDict[i] = new Dictionary<int, Transform>();
                supplyNumDict[i] = new Dictionary<int, Text>();
                addImageDict[i] = new Dictionary<int, Transform>();
            }

        }

        private void InitChildView()
        {
            bagView.InitViewLogic();
            bagView.SetSortInteract(false);
            bagView.SetBtnSelectShow(true);
            bagView.SetBtnNoItem(true);
            teamMemberInfoView.InitViewLogic();
            mapSelectView.InitViewLogic();
            adventurerFormationView.InitViewLogic();
            itemDetailView.InitViewLogic();
            itemDetailView.gameObject.SetActive(true);
            autoSkillSettingView.InitViewLogic();
            autoSkillSettingView.SetTotalBG(true);
            autoSkillSettingView.SetSwitchBtn(true);
            autoSkillSettingView.gameObject.SetActive(false);



        }

        private void InitEvent()
        {
            // Clicking the bag's background cancels the choice; clearing the selection before
            // hiding means the bag reopens with nothing selected.
            btnBagBG.onClick.AddListener(() => { bagView.ResetSelectIndex();bagView.UpdateView(); rootBag.gameObject.SetActive(false); });
            EquipClickFun += OnClickEquip;
            bagView.ItemConfirmFun += BagItemConfirmSelect;
            btnExit.onClick.AddListener(ViewManager.Instance.OpenBeginView);
            btnSend.onClick.AddListener(mapSelectView.OpenView);
            btnDetailBG.onClick.AddListener(HideCharacterInfo);
            btnFormation.onClick.AddListener(() => { adventurerFormationView.gameObject.SetActive(true); });

            // Reuses the slot that OnClickEquip stored, so the bag opens for the same slot the
            // menu was shown for.
            btnEquipChange.onClick.AddListener(() => { rootMenu.gameObject.SetActive(false); OpenEquipSelectView(selectCharIndex, selectEquipIndex); });
            btnEquipDetail.onClick.AddListener(() => {
                rootMenu.gameObject.SetActive(false); rootEquipDetail.gameObject.SetActive(true);
                // Reads the item again from ExplorationSystem at click time, so the detail shows
                // what is equipped now.
                itemDetailView.UpdateItem(ExplorationSystem.Instance.GetTeamEquip(selectCharIndex, selectEquipIndex));
            });
            btnMenuBG.onClick.AddListener(() => { rootMenu.gameObject.SetActive(false); });
            btnEquipDetailBG.onClick.AddListener(() => { rootEquipDetail.gameObject.SetActive(false); });


            btnAutoSkillSetting.onClick.AddListener(() => { autoSkillSettingView.OpenView(); });
        }

        private void FormatView()
        {
            rootTeam.gameObject.SetActive(true);
            rootBag.gameObject.SetActive(false);
            rootExploring.gameObject.SetActive(false);
            rootDetail.gameObject.SetActive(false);
            mapSelectView.gameObject.SetActive(false);
            // rootEquipMenu stays active. The menu is shown and hidden through rootMenu, and
            // OnClickEquip only moves rootEquipMenu.
            rootEquipMenu.gameObject.SetActive(true);
            rootEquipDetail.gameObject.SetActive(false);
            rootMenu.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only hides map selection and the character detail panel; it does not refresh the team
        /// slots.
        /// </summary>
        public void OpenView()
        {
            mapSelectView.gameObject.SetActive(false);
            rootDetail.gameObject.SetActive(false);

        }


        private void InitTeam()
        {
            for (int i = 0; i < 3; i++)
            {
                // Hierarchy names are 1-based, hence i + 1. If a name is not found, Find returns
                // null and the next Find call throws.
                Transform rootCha = rootTeam.Find($"rootCharactor ({i + 1})");
                for (int j = 0; j < 6; j++)
                {
                    Transform rootGrid = rootCha.Find($"rootItem/rootEquip ({j + 1})");
                    supplyNumDict[i][j] = rootGrid.Find("textNum").GetComponent<Text>();
                    equipCellDict[i][j] = rootGrid.Find("tempItem");

                    Button btnBoard = rootGrid.Find("btnClickBoard").GetComponent<Button>();
                    // The for-loop variables are shared across iterations, so each closure needs
                    // its own copies. Otherwise every button would report i = 3, j = 6 when
                    // clicked.
                    int _charIndex = i;
                    int _equipIndex = j;
                    btnBoard.onClick.AddListener(() => { EquipClickFun(_charIndex, _equipIndex); });

                    addImageDict[i][j] = rootGrid.Find("sprAdd");
                }
                Button btnInfo = rootCha.Find("btnDetail").GetComponent<Button>();
                int index = i;
                // Looks the adventurer up at click time, so the detail reflects the current team
                // member at that index.
                btnInfo.onClick.AddListener(() => { DisplayCharacterInfo(ExplorationSystem.Instance.GetAdventurer(index)); });


            }


        }


        public void UpdateTeam()
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    var item = ExplorationSystem.Instance.GetTeamEquip(i, j);
                    // This text sits inside the item cell, which UpdateItemInfo hides when the
                    // slot is empty.
                    var textElementCount = equipCellDict[i][j].Find("textElementCount").GetComponent<Text>();
                    UpdateItemInfo(equipCellDict[i][j], item);
                    // The "add" marker shows only on empty slots.
                    if (item == null)
                        addImageDict[i][j].gameObject.SetActive(true);
                    else
                        addImageDict[i][j].gameObject.SetActive(false);

                    // When the item returns an effect-number word, it is shown in the slot's
                    // number text in place of the element count; otherwise the element count
                    // shows.
                    if (item != null && (item.GetEffectNumWord()) != null)
                    {
                        supplyNumDict[i][j].text = item.GetEffectNumWord();
                        supplyNumDict[i][j].gameObject.SetActive(true);
                        textElementCount.gameObject.SetActive(false);
                    }
                    else
                    {
                        supplyNumDict[i][j].gameObject.SetActive(false);
                        textElementCount.gameObject.SetActive(true);
                    }


                }
            }


        }

        /// <summary>
        /// Hides the cell when the slot is empty. For an item, rootElement is read by child index
        /// using each ElementEnum's integer value, so its children must follow the enum's order.
        /// </summary>
        private void UpdateItemInfo(Transform itemRoot, Item item)
        {
            if (item == null)
            {
                itemRoot.gameObject.SetActive(false);
                return;
            }
            itemRoot.gameObject.SetActive(true);
            var configData = ItemSystem.Instance.GetItemConfig(item.itemID);
            foreach (var ele in System.Enum.GetValues(typeof(Item.ElementEnum)))
            {
                var rootEle = itemRoot.transform.Find("rootElement").GetChild((int)ele);

                if (item.element.Contains((Item.ElementEnum)ele))
                    rootEle.gameObject.SetActive(true);
                else
                    rootEle.gameObject.SetActive(false);
            }

            Text textIcon = itemRoot.transform.Find("textIcon").GetComponent<Text>();
            string icon = configData.icon;
            // An item config without an icon shows a fixed placeholder text in place of the icon.
            if (icon == null)
            {
                textIcon.text = "缺画";
            }
            else
            {
                textIcon.text = icon;
            }

            Text textElementCount = itemRoot.transform.Find("textElementCount").GetComponent<Text>();
            textElementCount.text = ItemSystem.ElementCountToWord(item.elementCount);


        }


        private void DisplayCharacterInfo(Adventurer member)
        {
            rootDetail.gameObject.SetActive(true);
            teamMemberInfoView.SetTeamMember(member);


        }

        private void HideCharacterInfo()
        {
            rootDetail.gameObject.SetActive(false);

        }

        /// <summary>
        /// Clears the formation view before passing in the new adventurer list and their positions.
        /// </summary>
        public void InitAdventurerPos(List<Adventurer> adventurers, List<Vector2Int> posList)
        {
            adventurerFormationView.ResetView();
            adventurerFormationView.SetAdventurerList(adventurers, posList);
        }

        public int CurCharIndex => curCharIndex;

        public int CurEquipIndex => curEquipIndex;

        /// <summary>
        /// Remembers the slot, filters and sorts the bag by slot type, then places the bag beside
        /// the slot and shows it.
        /// </summary>
        private void OpenEquipSelectView(int charIndex, int equipIndex)
        {
            curCharIndex = charIndex;
            curEquipIndex = equipIndex;

            if (equipIndex == 5)
            {
                bagView.SetSortTag(supplyTag);
                bagView.SortBagList(TagEnum.Supply);
            }
            else if (equipIndex == 2)
            {
                bagView.SetSortTag(equipTag);
                bagView.SortBagList(TagEnum.Cloth);
            }
            else
            {
                bagView.SetSortTag(totalTag);
                bagView.SortBagList(TagEnum.ClothElse);
            }


            // The bag opens to the left of character 2's slots and to the right of characters 0
            // and 1. Example: character 2, slot at (800, 400) gives the bag position (500, 670).
            if (charIndex > 1)
                bagView.transform.position = equipCellDict[charIndex][equipIndex].position + new Vector3(-300, 270);
            else
                bagView.transform.position = equipCellDict[charIndex][equipIndex].position + new Vector3(300, 270);
            rootBag.gameObject.SetActive(true);
        }

        /// <summary>
        /// A non-negative index is a bag item to equip. A negative index, as from the no-item
        /// button enabled in InitChildView, unequips the slot.
        /// </summary>
        private void BagItemConfirmSelect(int index)
        {
            if (index >= 0)
            {
                // The item is fetched before SortBagRemoveItem removes it from the sorted list, so
                // the index still points to it.
                var item = bagView.GetItemInSortBag(index);
                ExplorationSystem.Instance.PutOnEquip(item, curCharIndex, curEquipIndex);
                bagView.SortBagRemoveItem(item);
            }
            else
            {
                ExplorationSystem.Instance.TakeOffEquip(curCharIndex, curEquipIndex);

            }
            bagView.ResetSelectIndex();
            bagView.UpdateView();
            rootBag.gameObject.SetActive(false);

            // Redraws all slots so the change made above shows.
            UpdateTeam();

        }

        /// <summary>
        /// Routes a slot click: an empty slot goes straight to the bag, a filled one opens the
        /// menu.
        /// </summary>
        private void OnClickEquip(int charIndex, int equipIndex)
        {
            if (ExplorationSystem.Instance.GetTeamEquip(charIndex, equipIndex) == null)
            {
                OpenEquipSelectView(charIndex, equipIndex);
                return;
            }
            selectCharIndex = charIndex;
            selectEquipIndex = equipIndex;
            rootMenu.gameObject.SetActive(true);
            // The menu is placed 50 units right of and above the clicked slot.
            rootEquipMenu.position = equipCellDict[charIndex][equipIndex].position + new Vector3(50, 50);
        }
    }
}

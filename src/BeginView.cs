/*
 * Runs the start screen, with five save slots, buttons to save, load or start a new game, and
 * buttons that open other views. GameStart reads every archive from SaveDatas.json in the
 * persistent data path into archiveList, and clicking a slot sets fileSelectIndex, which SaveFile
 * and LoadFile act on. UserArchive moves game state between the item, exploration and progress
 * systems and a serializable form. SaveFile copies the live state into the selected slot and
 * rewrites the whole file, and LoadFile copies a slot back into the systems. After a load or a new
 * game, AfterSelectFile scrolls the content sideways and clears the selection.
 */
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class BeginView : MonoBehaviour
    {
        public Button btnBag;
        public Button btnAlchemy;
        public Button btnExploration;
        public RectTransform rootSaveAndLoad;
        public RectTransform rootMain;
        public RectTransform rootFileSelect;
        public Button btnSave;
        public Button btnLoad;
        public Button btnNew;
        public UIBetterScroll rootScroll;


        private List<RectTransform> fileCellList;
        /// <summary>
        /// -1 means no slot is selected. Otherwise it is the clicked slot's index into both
        /// fileCellList and archiveList.
        /// </summary>
        private int fileSelectIndex;
        private List<UserArchive> archiveList;
        /// <summary>
        /// Set by GameStart so that AfterSelectFile enables horizontal scrolling and the save
        /// button once, after the first file choice.
        /// </summary>
        private bool gameStart;

        public void InitViewLogic()
        {
            InitData();
            InitEvent();
        }

        private void InitData()
        {
            fileSelectIndex = -1;

            fileCellList = new List<RectTransform>();
            // Each child of rootFileSelect is one slot cell, taken in child order.
            for (int i = 0; i < rootFileSelect.childCount; i++)
            {
                fileCellList.Add(rootFileSelect.GetChild(i).GetComponent<RectTransform>());
            }

            archiveList = new List<UserArchive>();

        }

        private void InitEvent()
        {
            btnBag.onClick.AddListener(ViewManager.Instance.OpenTotalBagView);
            btnAlchemy.onClick.AddListener(ViewManager.Instance.OpenAlchemyMainView);
            btnExploration.onClick.AddListener(ViewManager.Instance.OpenAdventurerView);
            for (int i = 0; i < fileCellList.Count; i++)
            {
                Button bagClickBtn = fileCellList[i].Find("btnClickBag").GetComponent<Button>();
                // The loop counter is copied because a C# for-loop variable is shared across
                // iterations. Capturing i directly would give every button the final value, 5 for
                // five cells.
                int index = i;
                bagClickBtn.onClick.AddListener(() => { ClickFile(index); });
            }
            btnSave.onClick.AddListener(SaveFile);
            btnLoad.onClick.AddListener(LoadFile);
            btnNew.onClick.AddListener(NewGame);
            // Handlers run in the order they were added, so the snapping step runs before
            // AfterScrollMove checks the position.
            rootScroll.endMoveCB += rootScroll.VerticalAdsorbFun02;
            rootScroll.endMoveCB += AfterScrollMove;
        }

        public void GameStart()
        {
            rootMain.gameObject.SetActive(true);
            rootSaveAndLoad.gameObject.SetActive(true);
            // Saving is hidden at start because there is no game state to save until a file is
            // loaded or a new game begins.
            btnSave.gameObject.SetActive(false);
            btnLoad.gameObject.SetActive(true);
            btnNew.gameObject.SetActive(true);

            rootScroll.horizontal = false;
            rootScroll.content.localPosition = Vector3.zero;
            gameStart = true;

            fileSelectIndex = -1;

            FileToArchive();

            UpdateFileView();
        }

        public void UpdateFileView()
        {
            // The count is fixed at five slots. rootFileSelect needs at least five children, and
            // each needs at least four children, for the child indexes used below.
            for (int i = 0; i < 5; i++)
            {
                Image cellBg = fileCellList[i].GetChild(1).GetComponent<Image>();
                if (i == fileSelectIndex)
                {
                    cellBg.color = new Color32(217, 215, 169, 255);
                }
                else
                {
                    //原始颜色
                    cellBg.color = new Color32(204, 204, 204, 255);
                }

                Text textFileIndex = fileCellList[i].GetChild(3).GetComponent<Text>();
                // A slot is labelled as filled only if its archive exists and has been saved into.
                // Padded or missing entries show the empty label. The slot number is looked up in
                // numberTranDict01 by its 1-based position.
                if (i < archiveList.Count && archiveList[i] != null && archiveList[i].constainData)
                {
                    textFileIndex.text = "存档" + AlchemySystem.numberTranDict01[i + 1];

                }
                else
                {
                    textFileIndex.text = "空";
                }
            }
        }

        public void ClickFile(int index)
        {
            fileSelectIndex = index;
            UpdateFileView();
        }

        //外部读档 → 写入system
        private void FileToArchive()
        {
            // On the first run an empty file is created so that the reader below has a file to
            // open.
            if (!File.Exists(Application.persistentDataPath + "/SaveDatas.json"))
            {
                File.Create(Application.persistentDataPath + "/SaveDatas.json").Dispose();
            }


            string json;
            using (StreamReader reader = new StreamReader(Application.persistentDataPath + "/SaveDatas.json"))
            {
                // Only the first line is read, because ArchiveToFile writes the whole list as a
                // single line of JSON.
                json = reader.ReadLine();
            }
            // The list is wrapped in JsonListTool because JsonUtility cannot take a list as the
            // top-level value.
            JsonListTool<UserArchive> jsonListTool = JsonUtility.FromJson<JsonListTool<UserArchive>>(json);
            // If nothing parses, or the parsed object has no list, archiveList is set to an empty
            // list and every slot shows as empty.
            if (jsonListTool == null || jsonListTool.list == null)
            {
                archiveList = new List<UserArchive>();
            }
            else
            {
                archiveList = jsonListTool.list;
            }

            for (int i = 0; i < archiveList.Count; i++)
            {
                if (archiveList[i] != null)
                {
                    // Each archive restores its items' state after JSON parsing. Null slots are
                    // skipped.
                    archiveList[i].AfterLoad();
                }
            }
        }

        //system写入外部
        private void ArchiveToFile()
        {
            for (int i = 0; i < archiveList.Count; i++)
            {
                if (archiveList[i] != null)
                {
                    // Each non-null archive prepares its items before serialization, as the
                    // counterpart of AfterLoad.
                    archiveList[i].BeforeSave();
                }
            }

            string json;
            JsonListTool<UserArchive> jsonListTool = new JsonListTool<UserArchive>();
            jsonListTool.list = archiveList;
            json = JsonUtility.ToJson(jsonListTool);
            if (!File.Exists(Application.persistentDataPath + "/SaveDatas.json"))
            {
                File.Create(Application.persistentDataPath + "/SaveDatas.json").Dispose();
            }

            // A StreamWriter opened without append overwrites the file, so every save rewrites all
            // slots.
            using (StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/SaveDatas.json"))
            {
                writer.WriteLine(json);
            }
        }

        public void SaveFile()
        {
            if (fileSelectIndex == -1)
            {
                return;
            }

            // The list is padded with nulls up to the selected index. For example, with two
            // archives and slot 4 selected, nulls are added at indexes 2, 3 and 4, Count becomes
            // 5, and slot 4 then gets a new UserArchive.
            if (fileSelectIndex >= archiveList.Count)
            {
                for (int i = archiveList.Count; i < fileSelectIndex + 1; i++)
                {
                    archiveList.Add(null);
                }
            }

            if (archiveList[fileSelectIndex] == null)
            {
                archiveList[fileSelectIndex] = new UserArchive();
            }
            // Overwrites this slot with the current game state and marks it as containing data.
            archiveList[fileSelectIndex].FromSystem();

            ArchiveToFile();
            UpdateFileView();

            TipSystem.Instance.AddTipB("保存成功", new Vector3(200, 100));
        }

        public void LoadFile()
        {
            if (fileSelectIndex == -1)
            {
                return;
            }

            // Nothing happens for slots past the end of the list, null slots, or slots never saved
            // into.
            if (fileSelectIndex >= archiveList.Count || archiveList[fileSelectIndex] == null || !archiveList[fileSelectIndex].constainData)
            {
                return;
            }

            // Replaces the live bag, equipment, formation, start points and progress with this
            // archive's contents.
            archiveList[fileSelectIndex].ToSystem();



            AfterSelectFile();
        }

        public void NewGame()
        {
            // The previous state is cleared first so the starting bag and adventurer setup are not
            // mixed with a game that was loaded or played.
            ResetGameContent();
            //初始背包
            ItemSystem.Instance.InitBeginBag();
            ExplorationSystem.Instance.InitAdventurersCallback();
            GameProgressSystem.Instance.CheckAllUnlockTables();

            AfterSelectFile();

            //开始地图
            ExplorationSystem.Instance.StartExploration(106, 0);
        }

        public void ResetGameContent()
        {
            //重置背包数据
            ItemSystem.Instance.SetBagList(new List<Item>());

            //重置装备数据
            List<Item> clearEquipList = new List<Item>();
            // Six blank Items form the empty equipment list given to each of the three
            // adventurers, indexes 0 to 2.
            for (int i = 0; i < 6; i++)
            {
                clearEquipList.Add(new Item());
            }
            ExplorationSystem.Instance.EquipmentFromFile(0, clearEquipList);
            ExplorationSystem.Instance.EquipmentFromFile(1, clearEquipList);
            ExplorationSystem.Instance.EquipmentFromFile(2, clearEquipList);
            // The formation is reset to the default before InitAdventurersCallback runs, the same
            // order ToSystem uses.
            ExplorationSystem.Instance.SetAdventurersFormation(ExplorationSystem.defaultAdventurerPos);
            ExplorationSystem.Instance.InitAdventurersCallback();

            ExplorationSystem.Instance.ClearStartPoint();

            //重置游戏进程数据
            GameProgressSystem.Instance.SetGameProgress(new Dictionary<string, string>());
        }

        public void AfterSelectFile()
        {
            // DOTween slides the content to x -1600 over half a second, away from the file panel.
            rootScroll.content.DOLocalMoveX(-1600, 0.5f);
            fileSelectIndex = -1;
            UpdateFileView();
            // Only the first choice after GameStart unlocks horizontal scrolling and shows the
            // save button. Later loads skip this step.
            if (gameStart)
            {
                rootScroll.horizontal = true;
                gameStart = false;
                btnSave.gameObject.SetActive(true);
            }
        }


        public void AfterScrollMove(Vector2 pos)
        {
            //当移动过去了，就视作反悔行为，重置选择的档案
            if (pos.x >= 1f * 0.5f && fileSelectIndex >= 0)
            {
                // This triggers only when the scroll ends with x at least 0.5 while a slot is
                // selected. The selection and its highlight are then cleared.
                fileSelectIndex = -1;
                UpdateFileView();
            }
        }

        

    }

    /// <summary>
    /// Marked serializable so JsonUtility can write it inside JsonListTool. Only its public fields
    /// are stored.
    /// </summary>
    [System.Serializable]
    public class UserArchive
    {
        /// <summary>
        /// False for a new or default archive. FromSystem sets it, and both the slot label and
        /// LoadFile check it.
        /// </summary>
        public bool constainData;
        public List<Item> bagList;
        public List<Item> equipmentList01;
        public List<Item> equipmentList02;
        public List<Item> equipmentList03;
        /// <summary>
        /// Progress is kept as key/value entries because JsonUtility does not serialize
        /// dictionaries.
        /// </summary>
        public List<StringDictStream> gameProgressStream;
        public List<MapStartPoint> unlockStartPoint;
        public List<Vector2Int> adventuresFormation;

        public void FromSystem()
        {
            // Equipment, bag and formation lists are copied, so later changes in play do not reach
            // this slot before the next save.
            this.bagList = new List<Item>(ItemSystem.Instance.GetBagList());

            equipmentList01 = new List<Item>();
            if (ExplorationSystem.Instance.GetAdventurer(0) != null)
            {
                equipmentList01 = new List<Item>(ExplorationSystem.Instance.GetAdventurer(0).equipList);
            }
            equipmentList02 = new List<Item>();
            if (ExplorationSystem.Instance.GetAdventurer(1) != null)
            {
                equipmentList02 = new List<Item>(ExplorationSystem.Instance.GetAdventurer(1).equipList);
            }
            equipmentList03 = new List<Item>();
            if (ExplorationSystem.Instance.GetAdventurer(2) != null)
            {
                equipmentList03 = new List<Item>(ExplorationSystem.Instance.GetAdventurer(2).equipList);
            }
            adventuresFormation = new List<Vector2Int>(ExplorationSystem.Instance.AdventurersFormation);


            unlockStartPoint = new List<MapStartPoint>();
            // Start points from every region are merged into one list. ToSystem hands the whole
            // list back through AddStartPoint.
            foreach (ExplorationSystem.RegionEnum region in ExplorationSystem.Instance.UnlockDistrictDict.Keys)
            {
                unlockStartPoint.AddRange(ExplorationSystem.Instance.UnlockDistrictDict[region]);
            }

            gameProgressStream = new List<StringDictStream>();
            foreach (string tag in GameProgressSystem.Instance.GameProgressDict.Keys)
            {
                StringDictStream stream = new StringDictStream();
                stream.key = tag;
                stream.value = GameProgressSystem.Instance.GameProgressDict[tag];
                gameProgressStream.Add(stream);
            }

            

            // Set last, so the slot counts as filled only after every field has been taken.
            constainData = true;
        }

        public void ToSystem()
        {
            ItemSystem.Instance.SetBagList(this.bagList);
            ExplorationSystem.Instance.EquipmentFromFile(0, equipmentList01);
            ExplorationSystem.Instance.EquipmentFromFile(1, equipmentList02);
            ExplorationSystem.Instance.EquipmentFromFile(2, equipmentList03);
            ExplorationSystem.Instance.SetAdventurersFormation(adventuresFormation);
            ExplorationSystem.Instance.InitAdventurersCallback();

            // Existing start points are cleared first so the current game's points are not kept
            // alongside the loaded ones.
            ExplorationSystem.Instance.ClearStartPoint();
            ExplorationSystem.Instance.AddStartPoint(unlockStartPoint);

            Dictionary<string, string> newGameProgressDict = new Dictionary<string, string>();
            
            for (int i = 0; i < this.gameProgressStream.Count; i++)
            {
                // Because this uses indexer assignment, a repeated key keeps its last value
                // instead of throwing.
                newGameProgressDict[this.gameProgressStream[i].key] = this.gameProgressStream[i].value;
            }
            GameProgressSystem.Instance.SetGameProgress(newGameProgressDict);
        }

        /// <summary>
        /// Null lists are skipped, and null items inside the equipment lists are skipped too.
        /// </summary>
        public void BeforeSave()
        {
            if (bagList != null)
            {
                foreach (Item item in bagList)
                {
                    item.BeforeSave();
                }
            }

            if (equipmentList01 != null)
            {
                foreach (Item item in equipmentList01)
                {
                    if (item != null)
                    {
                        item.BeforeSave();
                    }
                }
            }
            if (equipmentList02 != null)
            {
                foreach (Item item in equipmentList02)
                {
                    if (item != null)
                    {
                        item.BeforeSave();
                    }
                }
            }
            if (equipmentList03 != null)
            {
                foreach (Item item in equipmentList03)
                {
                    if (item != null)
                    {
                        item.BeforeSave();
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of BeforeSave. It runs on each item after FileToArchive has parsed the file.
        /// </summary>
        public void AfterLoad()
        {
            foreach (Item item in bagList)
            {
                item.AfterLoad();
            }
            foreach (Item item in equipmentList01)
            {
                if (item != null)
                {
                    item.AfterLoad();
                }
            }
            foreach (Item item in equipmentList02)
            {
                if (item != null)
                {
                    item.AfterLoad();
                }
            }
            foreach (Item item in equipmentList03)
            {
                if (item != null)
                {
                    item.AfterLoad();
                }
            }
        }
    }
}

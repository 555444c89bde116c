/*
 * Owns the string-to-string progress table that conditions read and event actions write, together
 * with the unlock tables loaded from resources. Awake sets Instance, creates an empty table and
 * loads every ConfigUnlockTable under Config/UnlockTable. A loaded save replaces the table through
 * SetGameProgress, after which CheckAllUnlockTables asks each table to check itself. Item pickups
 * record one ItemUnlock key per item id.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Alchemy
{
    public class GameProgressSystem : MonoBehaviour
    {
        public static GameProgressSystem Instance;
        /// <summary>
        /// Values are stored as text: booleans use true.ToString(), and conditions parse numbers
        /// back as floats.
        /// </summary>
        private Dictionary<string, string> gameProgressDict;
        private List<ConfigUnlockTable> configUnlockTableList= new List<ConfigUnlockTable>();
        public List<ConfigUnlockTable> ConfigUnlockTableList { get => configUnlockTableList; }
        public Dictionary<string, string> GameProgressDict { get => gameProgressDict; }

        private void Awake()
        {
            Init();
        }

        #region 初始化
        private void Init()
        {
            Instance = this;
            InitData();
            InitUnlockTableConfig();
        }

        private void InitData()
        {
            gameProgressDict = new Dictionary<string, string>();
        }


        private void InitUnlockTableConfig()
        {
            // Replaces the field's initial empty list with every ConfigUnlockTable asset found
            // under Config/UnlockTable.
            configUnlockTableList = new List<ConfigUnlockTable>(Resources.LoadAll<ConfigUnlockTable>("Config/UnlockTable"));
        }
        #endregion

        public void SetGameProgress(Dictionary<string, string> gameProgress)
        {
            // Keeps the passed dictionary itself rather than a copy, so later progress writes land
            // in the caller's dictionary.
            gameProgressDict = gameProgress;
        }

        /// <summary>
        /// 每次加载存档时，需要去尝试解锁所有内容
        /// </summary>
        public void CheckAllUnlockTables()
        {
            foreach(ConfigUnlockTable configUnlockTable in configUnlockTableList)
            {
                configUnlockTable.CheckUnlockTable();
            }
        }


        /// <summary>
        /// 从角色身上读取物品名称，用于更新游戏进度
        /// </summary>
        public void UpdateGameProgress()
        {
            // Scans every item in the bag and records each item id not yet seen.
            List<Item> items = ItemSystem.Instance.GetBagList();
            for(int i=0;i<items.Count;i++)
            {
                // The key is "ItemUnlock" followed by the item id, so id 12 gives "ItemUnlock12".
                // An existing key is left alone, which makes repeated calls harmless.
                string key = "ItemUnlock" + items[i].itemID;
                if (!gameProgressDict.ContainsKey(key))
                {
                    gameProgressDict[key] = true.ToString();
                }
            }
        }

        /// <summary>
        /// 获取单个物品仍更新游戏进度
        /// </summary>
        /// <param name="item"></param>
        public void UpdateGameProgress(Item item)
        {
            // Uses the same key scheme as the bag scan, for a single item.
            string key = "ItemUnlock" + item.itemID;
            if (!gameProgressDict.ContainsKey(key))
            {
                gameProgressDict[key] = true.ToString();
            }
        }

        /// <summary>
        /// 获取多个物品更新游戏进度
        /// </summary>
        /// <param name="items"></param>
        public void UpdateGameProgress(List<Item> items)
        {
            // Each item goes through the single-item overload.
            foreach(Item item in items)
            {
                UpdateGameProgress(item);
            }
        }

        private void Update()
        {
            // While the O key is held, every unlock table is rechecked on each frame.
            if (Input.GetKey(KeyCode.O))
            {
                CheckAllUnlockTables();
            }
        }
    }
}

/*
 * Owns the item configs, the random groups used to roll item properties, and the player's bag
 * list. On Awake it stores itself in the static Instance, loads every item config table and the
 * property generation configs from Resources, and creates an empty bag. Item reads configs through
 * Instance, so this must run before items are built or reset. InitNewItem builds an item from its
 * config, rolls quality and properties, then rebuilds attributes. After SetBagList, the bag list
 * is shared by reference with the bag views.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy
{
    public class ItemSystem : MonoBehaviour
    {
        public static ItemSystem Instance;
        public Dictionary<int, Item.Config> itemConfigDict;
        private List<Item> bagList;

        public static Dictionary<Item.ElementEnum, string> elementWordDict = new Dictionary<Item.ElementEnum, string>{
            {Item.ElementEnum.Water,"水" },
            {Item.ElementEnum.Fire,"火" },
            {Item.ElementEnum.Air,"风" },
            {Item.ElementEnum.Thunder,"雷"},
        };

        private RandomGroup<int> commonPropertyCountRG;
        private RandomGroup<ItemPropertyEnum> commonPropertyTypeRG;
        private RandomGroup<int> commonPropertyLevelRG;

        private Dictionary<string, RandomGroup<ItemPropertyEnum>> extraPropertyTypeDict;
        private Dictionary<string, PropertyLevelTable> extraPropertyLevelDict;

        private void Awake()
        {
            Init();
        }
        private void Init()
        {
            Instance = this;
            InitItemConfig();
            InitPropertyConfig();
            bagList = new List<Item>();
        }

        private void InitItemConfig()
        {
            // When several tables hold the same itemID, the one loaded later overwrites the
            // earlier entry.
            var tables = Resources.LoadAll<ConfigItemTable>("Config/ItemTable");
            itemConfigDict = new Dictionary<int, Item.Config>();
            foreach (var itemTable in tables)
            {
                foreach (var item in itemTable.items)
                {
                    itemConfigDict[item.itemID] = item;
                }

            }
        }

        /// <summary>
        /// A negative quality, the default, means quality is rolled. Null group or table arguments
        /// fall back to the common property groups.
        /// </summary>
        public Item InitNewItem(int itemID, int quality = -1, RandomGroup<ItemPropertyEnum> newPropertyTypeRG = null, PropertyLevelTable propertyLevelTable = null)
        {
            Item newItem = new Item();
            newItem.itemID = itemID;
            // Tags and elements come from the config first, and the random quality is set
            // afterwards. The attributes are rebuilt once the quality is known, since their extra
            // part scales with it.
            newItem.ParseDataFromConfig(itemID);
            SetItemRandomData(newItem, quality, newPropertyTypeRG,propertyLevelTable);
            newItem.UpdateAttr();
            newItem.AddTag(Item.TagEnum.Total);

            return newItem;
        }

        private void SetItemRandomData(Item item, int quality = -1, RandomGroup<ItemPropertyEnum> newPropertyTypeRG = null, PropertyLevelTable propertyLevelTable = null)
        {
            // Integer Random.Range excludes its upper bound, so a rolled quality is 10 to 49.
            if (quality < 0)
            {
                item.quality = Random.Range(10, 50);
            }
            else
            {
                item.quality = quality;
            }

            // Element count is derived right after quality is fixed.
            item.UpdateElementCount();

            // A count of 0 or less skips property rolling and keeps whatever properties the item
            // already has.
            int propertyCount = commonPropertyCountRG.GetRandomRes();
            if (propertyCount > 0)
            {
                RandomGroup<ItemPropertyEnum> propTypeRG = commonPropertyTypeRG;
                if (newPropertyTypeRG != null) propTypeRG = newPropertyTypeRG;

                // The list is replaced before rolling, so any earlier properties are discarded.
                item.properties = new List<Item.Property>();
                // Draws are bracketed between NoRepeatBegin(1) and NoRepeatEnd on the same group.
                // That group may be a shared instance from extraPropertyTypeDict.
                propTypeRG.NoRepeatBegin(1);
                for (int i = 0; i< propertyCount; i++)
                {
                    Item.Property property = new Item.Property();
                    property.type = propTypeRG.GetRandomRes();
                    // A level comes from the per-type table only when a table was passed, it
                    // covers this item ID, and it holds a group for the rolled type; otherwise the
                    // common level group decides.
                    if (propertyLevelTable != null && propertyLevelTable.CheckItemInRange(item.itemID) && propertyLevelTable.propertyLevelRGDict .ContainsKey(property.type))
                    {
                        property.level = propertyLevelTable.propertyLevelRGDict[property.type].GetRandomRes();
                    }
                    else
                    {
                        property.level = commonPropertyLevelRG.GetRandomRes();
                    }

                    // AddProperty drops None and merges a repeated type, keeping the higher level,
                    // so the item can end with fewer properties than propertyCount.
                    item.AddProperty(property);
                }
                propTypeRG.NoRepeatEnd();
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<Item> GetBagList() => bagList;

        /// <summary>
        /// Removes the first entry equal to item; an item not in the bag is ignored.
        /// </summary>
        public void BagRemoveItem(Item item)
        {
            bagList.Remove(item);
        }
        public void BagRemoveItem(int index)
        {
            bagList.RemoveAt(index);
        }

        /// <summary>
        /// Copies the given list so later changes to the caller's list do not reach the bag. It
        /// then hands that same new list to the three bag views, which requires
        /// ViewManager.Instance and those views to exist.
        /// </summary>
        public void SetBagList(List<Item> items)
        {
            bagList = new List<Item>(items);
            ViewManager.Instance.totalBagView.bagView.SetBagList(bagList);
            ViewManager.Instance.alchemyView.bagView.SetBagList(bagList);
            ViewManager.Instance.adventurerView.bagView.SetBagList(bagList);
        }


        public void BagAddItems(List<Item> items)
        {
            bagList.AddRange(items);
        }

        public void BagAddItems(Item item)
        {
            // Null items are skipped.
            if (item != null)
            {
                bagList.Add(item);
            }
        }

        /// <summary>
        /// Unlike direct indexing of itemConfigDict, an unknown ID returns null here.
        /// </summary>
        public Item.Config GetItemConfig(int itemID)
        {
            if (itemConfigDict.ContainsKey(itemID)) return itemConfigDict[itemID];
            return null;
        }

        /// <summary>
        /// Concatenates one word per element in list order; an empty list gives an empty string.
        /// </summary>
        public string GetElementsWord(List<Item.ElementEnum> elementEnums)
        {
            string wordStr = "";
            foreach (var element in elementEnums)
            {
                wordStr += elementWordDict[element];
            }
            return wordStr;
        }

        public static string ElementCountToWord(int elementCount)
        {
            return AlchemySystem.numberTranDict01[elementCount];
        }


        private void InitPropertyConfig()
        {
            // Each common group is built from the config and prepared with RandomInit before use.
            var propRandomGroup = Resources.Load<ConfigPropertyGeneration>("Config/Item/CommonPropertyGeneration01");
            commonPropertyCountRG = RandomGroup<int>.GetGroupFromConfig(propRandomGroup.propertyCount);
            commonPropertyTypeRG = RandomGroup<ItemPropertyEnum>.GetGroupFromConfig(propRandomGroup.propertyType);
            commonPropertyLevelRG = RandomGroup<int>.GetGroupFromConfig(propRandomGroup.propertyLevel);

            commonPropertyCountRG.RandomInit();
            commonPropertyTypeRG.RandomInit();
            commonPropertyLevelRG.RandomInit();

            extraPropertyTypeDict = new Dictionary<string, RandomGroup<ItemPropertyEnum>>();
            var extraPropertyType = Resources.Load<ConfigExtraPropertyType>("Config/Item/PropertyTypeConfig");
            foreach(var propTypeConfig in extraPropertyType.propertyTypeConfigs)
            {
                // Each keyed group starts from a clone of the common type group and gains the
                // config's extra blocks. Every block whose resultKey is forbidden is then removed,
                // whether it came from the common group or the extras.
                var rg = commonPropertyTypeRG.Clone();
                foreach(var extraProp in propTypeConfig.extraProperty)
                {
                    rg.randomBlocks.Add(extraProp);
                }


                // Walking backward keeps RemoveAt from skipping the block that slides into the
                // removed slot.
                for (int i = rg.randomBlocks.Count-1; i>= 0;i--)
                {
                    var block = rg.randomBlocks[i];
                    if (propTypeConfig.forbiddenProperty.Contains( block.resultKey))
                    {
                        rg.randomBlocks.RemoveAt(i);
                    }
                }
                // RandomInit runs again because the block list changed.
                rg.RandomInit();
                // A later config with the same key overwrites the earlier group.
                extraPropertyTypeDict[propTypeConfig.key] = rg;
            }

            extraPropertyLevelDict = new Dictionary<string, PropertyLevelTable>();
            // Every ConfigExtraPropertyLevel asset under Config/Item is registered by its table
            // key; a repeated key keeps the last one loaded.
            foreach (var propLevel in Resources.LoadAll<ConfigExtraPropertyLevel>("Config/Item") )
            { 
                var levelTable = propLevel.GetLevelTable();
                extraPropertyLevelDict[levelTable.tableKey] = levelTable;
            }
        }

        /// <summary>
        /// Returns null for a null or unknown key, and item generation then falls back to the
        /// common groups.
        /// </summary>
        public RandomGroup<ItemPropertyEnum> GetExtraPropertyGP(string key)
        {
            if (key == null) return null;
            if (!extraPropertyTypeDict.ContainsKey(key)) return null;

            return extraPropertyTypeDict[key];
        }

        public PropertyLevelTable GetPropertyLevelTable(string key)
        {
            if (key == null) return null;
            if (!extraPropertyLevelDict.ContainsKey(key)) return null;

            return extraPropertyLevelDict[key];
        }


        /// <summary>
        /// Fills the bag with 100 items: ten of each ID from 1001 to 1010, each tagged Material.
        /// </summary>
        public void InitTestBag()
        {
            for (int i = 0; i < 10; i++)
            {
                var itemID = 1001 + i;

                for (int j = 0; j < 10; j++)
                {
                    Item newItem = InitNewItem(itemID);

                    newItem.AddTag(Item.TagEnum.Material);
                    bagList.Add(newItem);
                }

            }
        }

        /// <summary>
        /// Adds eight Material items, four of ID 1001 and two each of 1007 and 1009, without
        /// clearing the bag first.
        /// </summary>
        public void InitBeginBag()
        {
            for (int j = 0; j < 4; j++)
            {
                Item newItem = InitNewItem(1001);

                newItem.AddTag(Item.TagEnum.Material);
                bagList.Add(newItem);
            }
            for (int j = 0; j < 2; j++)
            {
                Item newItem = InitNewItem(1007);

                newItem.AddTag(Item.TagEnum.Material);
                bagList.Add(newItem);
            }
            for (int j = 0; j < 2; j++)
            {
                Item newItem = InitNewItem(1009);

                newItem.AddTag(Item.TagEnum.Material);
                bagList.Add(newItem);
            }
        }

    }
}

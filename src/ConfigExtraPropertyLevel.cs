/*
 * Property-level asset that builds a PropertyLevelTable. Each entry's config becomes an
 * initialized RandomGroup of levels stored under its property, and the limit and forbidden item
 * lists are copied into the table.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/Item/ExtraPropertyLevel")]
    public class ConfigExtraPropertyLevel : ScriptableObject
    {

        public string tableKey;
        public string des;
        public PropertyAndLevelRG[] levelConfigs;


        public List<int> limitItems;
        public List<int> forbiddenItems;

        private void OnDisable()
        {
        }

        private void DataFormatCheck()
        {
            // Logs, without rejecting anything, when both lists are non-empty.
            if (forbiddenItems != null && forbiddenItems.Count > 0 && limitItems != null && limitItems.Count > 0)
                Debug.Log("forbiddenItems And limitItems can not only be used at same time");

        }


        public PropertyLevelTable GetLevelTable()
        {
            PropertyLevelTable propertyLevelTableTemp = new PropertyLevelTable();
            // The lists are copied, so edits to the returned table leave the asset unchanged; both
            // lists must be non-null here.
            propertyLevelTableTemp.forbiddenItems = new List<int>(forbiddenItems.ToArray());
            propertyLevelTableTemp.limitItems = new List<int>(limitItems.ToArray());
            propertyLevelTableTemp.tableKey = tableKey;
            foreach (var item in this.levelConfigs)
            {
                var levelRG = RandomGroup<int>.GetGroupFromConfig(item.levelRGConfig);
                levelRG.RandomInit();
                // A later entry with the same property replaces an earlier one.
                propertyLevelTableTemp.propertyLevelRGDict[item.property] =levelRG;
            }

            return propertyLevelTableTemp;
        }
    }
}

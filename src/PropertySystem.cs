/*
 * Holds serializable configs for item properties and two helpers for item generation.
 * PropertyLevelTable filters item IDs and rolls property levels from RandomGroup instances.
 * QualityRandomConfig rolls a quality as the sum of several integer ranges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    [Serializable]
    public class PropertyTypeConfig
    {
        public string key;
        public RandomBlock<ItemPropertyEnum>[] extraProperty;
        public List<ItemPropertyEnum> forbiddenProperty;
    }

    [Serializable]
    public class PropertyAndLevelRG
    {
        public ItemPropertyEnum property;
        public RandomGroup<int>.Config levelRGConfig;
    }
    public class PropertyLevelTable
    {
        public string tableKey;
        public Dictionary<ItemPropertyEnum, RandomGroup<int>> propertyLevelRGDict = new Dictionary<ItemPropertyEnum, RandomGroup<int>>();
        public List<int> forbiddenItems = new List<int>();
        public List<int> limitItems = new List<int>();

        public bool CheckItemInRange(int itemID)
        {
            // A non-empty limit list decides on its own; forbiddenItems is not checked at all in
            // that case.
            if (limitItems.Count > 0)
            {
                return limitItems.Contains(itemID);//不在限定里就不能生成
            }

            if (forbiddenItems.Count > 0 && forbiddenItems.Contains(itemID))
            {
                return false;//在屏蔽区就不能生成
            }
            return true;
        }
        public int GetLevel(ItemPropertyEnum propertyType)
        {
            // A property with no group gives level 0. A group that is present must have had
            // RandomInit called, or its rolls fail.
            if (propertyLevelRGDict.ContainsKey(propertyType))
            {
                return propertyLevelRGDict[propertyType].GetRandomRes();
            }
            else
            {
                return 0;
            }
        }
    }

    public class QualityRandomConfig
    {
        public class Range
        {
            public int min;
            public int max;
            public Range(int min, int max)
            {
                this.min = min;
                this.max = max;
            }
        }

        public List<Range> qualityRanges = new List<Range>();

        public void AddRange(int min, int max)
        {
            qualityRanges.Add(new Range(min, max));
        }

        /// <summary>
        /// Each Random.Range(int, int) roll excludes max. With ranges (1,3) and (2,5), the rolls
        /// are 1–2 and 2–4, so the sum is 3–6. An empty list gives 0.
        /// </summary>
        public int GetRandomQuality()
        {
            int _resultQuality = 0;
            foreach (var range in qualityRanges)
            {
                _resultQuality += UnityEngine.Random.Range(range.min, range.max);
            }

            return _resultQuality;
        }
    }
}

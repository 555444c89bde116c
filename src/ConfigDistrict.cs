/*
 * District asset whose Init turns the authored group arrays into distance-keyed tables, so
 * generation can pick content by how far along the map it is. For monsters, pickups and events,
 * every minDistance and maxDistance becomes a bucket holding a RandomGroup of the groups in range
 * there; lookups use the largest bucket key not above the queried distance. The merged bucket keys
 * also get per-category weight totals that decide the checkpoint type, and quality ranges are
 * found the same way. Init must run before any getter, since it builds every table.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/District")]
    public class ConfigDistrict : ScriptableObject
    {
        /// <summary>
        /// A quality range that applies from startDistance until the next larger startDistance in
        /// districtQualityConfig.
        /// </summary>
        [System.Serializable]
        public struct QualityRandomBlock
        {
            public int startDistance;
            public int minQuality;
            public int maxQuality;
        }

        public int id;
        public ExplorationSystem.RegionEnum region;
        public string districtName;
        //【区域描述】
        [TextArea]
        public string description;
        //【怪物生成组】
        public MonsterGroup[] monsterGroups;
        //【拾取生成组】
        public PickupGroup[] pickupGroups;
        //【掉落组】
        public DropGroup[] dropGroups;
        //【空生成组】
        public MapEmptyGroup[] mapEmptyGroups;
        //【事件生成组】
        public MapEventGroup[] mapEventGroups;
        //【质量随机候选】
        public List<QualityRandomBlock> districtQualityConfig = new List<QualityRandomBlock>();

        private Dictionary<string, MonsterGroup> monsterGroupDict;
        private Dictionary<string, PickupGroup> pickupGroupDict;
        private Dictionary<string, DropGroup> dropGroupDict;
        private Dictionary<string, MapEventGroup> eventGroupDict;

        /// <summary>
        /// Bucket tables: each key is a distance that appears as some group's minDistance or
        /// maxDistance, and each value holds the groups whose IsInDistance accepts that exact
        /// distance.
        /// </summary>
        private Dictionary<int, RandomGroup<string>> monsterRGDict;
        private Dictionary<int, RandomGroup<string>> pickupRGDict;
        private Dictionary<int, RandomGroup<string>> eventRGDict;

        /// <summary>
        /// Sorted keys of the matching bucket table; lookups scan them for the largest key not
        /// above the queried distance.
        /// </summary>
        private List<int> monsterDistanceList;
        private List<int> pickupDistanceList;
        private List<int> eventDistanceList;


        /// <summary>
        /// For each merged bucket distance, the summed weight per checkpoint category;
        /// checkPointWeightSum holds the total across categories at that distance.
        /// </summary>
        private Dictionary<int, Dictionary<ExplorationSystem.CheckPointEnum, int>> checkPointTypeDict;
        private List<int> checkPointDistanceList;
        private Dictionary<int, int> checkPointWeightSum;

        /// <summary>
        /// Quality start distances, including an implicit 0 entry, and the block for each.
        /// </summary>
        private List<int> qualityRandomDistanceList;
        private Dictionary<int, QualityRandomBlock> qualityRandomBlockDict;


        public void Init()
        {
            // Every table is recreated, so calling Init again rebuilds from the current arrays
            // instead of appending.
            monsterGroupDict = new Dictionary<string, MonsterGroup>();
            pickupGroupDict = new Dictionary<string, PickupGroup>();
            dropGroupDict = new Dictionary<string, DropGroup>();
            eventGroupDict = new Dictionary<string, MapEventGroup>();

            monsterRGDict = new Dictionary<int, RandomGroup<string>>();
            pickupRGDict = new Dictionary<int, RandomGroup<string>>();
            eventRGDict = new Dictionary<int, RandomGroup<string>>();

            monsterDistanceList = new List<int>();
            pickupDistanceList = new List<int>();
            eventDistanceList = new List<int>();

            checkPointTypeDict = new Dictionary<int, Dictionary<ExplorationSystem.CheckPointEnum, int>>();
            checkPointDistanceList = new List<int>();
            checkPointWeightSum = new Dictionary<int, int>();

            qualityRandomDistanceList = new List<int>();
            qualityRandomBlockDict = new Dictionary<int, QualityRandomBlock>();

            {
                foreach (var item in monsterGroups)
                {
                    // A duplicate resultKey is only logged; the assignment below still replaces
                    // the earlier group under that key.
                    if (monsterGroupDict.ContainsKey(item.resultKey))
                        Debug.Log("Wrong index duplicate: districtID " + id + " monsterGroupIndex " + item.resultKey);

                    monsterGroupDict[item.resultKey] = item;
                    // Both ends become bucket keys, giving a point where the candidate set is
                    // evaluated again.
                    if (!monsterRGDict.ContainsKey(item.minDistance))
                    {
                        monsterRGDict[item.minDistance] = new RandomGroup<string>();
                    }
                    if (!monsterRGDict.ContainsKey(item.maxDistance))
                    {
                        monsterRGDict[item.maxDistance] = new RandomGroup<string>();
                    }
                }

                // Buckets are filled only after all keys exist, since one group can belong to
                // several buckets, and each bucket gets its own clones. Example: groups A (10–30)
                // and B (20–40) give keys 10, 20, 30 and 40, and bucket 20 holds whichever of A
                // and B IsInDistance(20) accepts.
                foreach (var item in monsterRGDict.Keys)
                {
                    foreach (var groupConfig in monsterGroupDict.Values)
                    {
                        if (groupConfig.IsInDistance(item))
                            monsterRGDict[item].randomBlocks.Add(groupConfig.Clone());
                    }

                    // Runs once per bucket after its blocks are added, before any GetRandomRes
                    // call on it.
                    monsterRGDict[item].RandomInit();
                }
            }

            // Sorted because dictionary key order is not guaranteed.
            monsterDistanceList = new List<int>(monsterRGDict.Keys);
            monsterDistanceList.Sort();
            {
                foreach (var item in pickupGroups)
                {
                    if (pickupGroupDict.ContainsKey(item.resultKey))
                        Debug.Log("Wrong index duplicate: districtID " + id + " pickupGroupIndex " + item.resultKey);
                    pickupGroupDict[item.resultKey] = item;
                    if (!pickupRGDict.ContainsKey(item.minDistance))
                    {
                        pickupRGDict[item.minDistance] = new RandomGroup<string>();
                    }
                    if (!pickupRGDict.ContainsKey(item.maxDistance))
                    {
                        pickupRGDict[item.maxDistance] = new RandomGroup<string>();
                    }
                }

                foreach (var item in pickupRGDict.Keys)
                {
                    foreach (var groupConfig in pickupGroupDict.Values)
                    {
                        if (groupConfig.IsInDistance(item))
                            pickupRGDict[item].randomBlocks.Add(groupConfig.Clone());
                    }

                    pickupRGDict[item].RandomInit();
                }
            }

            pickupDistanceList = new List<int>(pickupRGDict.Keys);
            pickupDistanceList.Sort();
            {
                foreach (var item in mapEventGroups)
                {
                    if (eventGroupDict.ContainsKey(item.resultKey))
                        Debug.Log("Wrong index duplicate: districtID " + id + " eventGroupIndex " + item.resultKey);
                    // Events reported as passed are left out entirely, so they add no bucket key
                    // and no event weight; the duplicate check above still runs before this skip.
                    if (ExplorationSystem.Instance.IsMapEventPass(item))
                        continue;
                    eventGroupDict[item.resultKey] = item;
                    if (!eventRGDict.ContainsKey(item.minDistance))
                    {
                        eventRGDict[item.minDistance] = new RandomGroup<string>();
                    }
                    if (!eventRGDict.ContainsKey(item.maxDistance))
                    {
                        eventRGDict[item.maxDistance] = new RandomGroup<string>();
                    }
                }

                foreach (var item in eventRGDict.Keys)
                {
                    foreach (var groupConfig in eventGroupDict.Values)
                    {
                        if (groupConfig.IsInDistance(item))
                            eventRGDict[item].randomBlocks.Add(groupConfig.Clone());
                    }

                    eventRGDict[item].RandomInit();
                }
            }
            eventDistanceList = new List<int>(eventRGDict.Keys);
            eventDistanceList.Sort();


            // Merged bucket distances from all three categories; a distance shared by several
            // categories appears more than once, and the ContainsKey check below handles it only
            // once.
            List<int> genDistList = new List<int>();

            genDistList.AddRange(pickupDistanceList);
            genDistList.AddRange(monsterDistanceList);
            genDistList.AddRange(eventDistanceList);
            {
                foreach (var item in genDistList)
                {
                    if (!checkPointTypeDict.ContainsKey(item))
                    {
                        checkPointTypeDict[item] = new Dictionary<ExplorationSystem.CheckPointEnum, int>();
                        checkPointTypeDict[item][ExplorationSystem.CheckPointEnum.Empty] = 0;
                        checkPointTypeDict[item][ExplorationSystem.CheckPointEnum.Monster] = 0;
                        checkPointTypeDict[item][ExplorationSystem.CheckPointEnum.PickUp] = 0;
                        checkPointTypeDict[item][ExplorationSystem.CheckPointEnum.Event] = 0;
                        checkPointDistanceList.Add(item);
                        checkPointWeightSum[item] = 0;
                        // Starting at 0 means a distance below every key resolves to bucket 0,
                        // which only exists if some group has minDistance or maxDistance 0;
                        // otherwise that category adds no weight there.
                        int closeDist = 0;

                        // Picks the monster bucket in force at this distance: the largest key not
                        // above it. Example: keys 10, 20 and 40 with item 30 give closeDist 20.
                        foreach (var dist in monsterDistanceList)
                        {
                            if (item >= dist && dist > closeDist)
                            {
                                closeDist = dist;
                            }
                        }
                        if (monsterRGDict.ContainsKey(closeDist))
                        {
                            // Monster weight here is the sum of all weights in the chosen bucket,
                            // so more or heavier monster groups raise the Monster share.
                            foreach (var weight in monsterRGDict[closeDist].GetWeightDict().Values)
                            {
                                checkPointTypeDict[item][ExplorationSystem.CheckPointEnum.Monster] += weight;
                                checkPointWeightSum[item] += weight;
                            }
                        }

                        // Pickup and event weights follow the same largest-key-not-above rule
                        // against their own key lists.
                        closeDist = 0;
                        foreach (var dist in pickupDistanceList)
                        {
                            if (item >= dist && dist > closeDist)
                            {
                                closeDist = dist;
                            }
                        }
                        if (pickupRGDict.ContainsKey(closeDist))
                        {
                            foreach (var weight in pickupRGDict[closeDist].GetWeightDict().Values)
                            {
                                checkPointTypeDict[item][ExplorationSystem.CheckPointEnum.PickUp] += weight;
                                checkPointWeightSum[item] += weight;
                            }
                        }

                        closeDist = 0;
                        foreach (var dist in eventDistanceList)
                        {
                            if (item >= dist && dist > closeDist)
                            {
                                closeDist = dist;
                            }
                        }
                        if (eventRGDict.ContainsKey(closeDist))
                        {
                            foreach (var weight in eventRGDict[closeDist].GetWeightDict().Values)
                            {
                                checkPointTypeDict[item][ExplorationSystem.CheckPointEnum.Event] += weight;
                                checkPointWeightSum[item] += weight;
                            }
                        }
                        // Empty weight uses no buckets: every empty group whose range accepts this
                        // distance adds its Weight directly. Empty groups are checked only at
                        // distances that come from the other three categories, since they add no
                        // keys of their own.
                        for (int i = 0; i < mapEmptyGroups.Length; i++)
                        {
                            if (mapEmptyGroups[i].IsInDistance(item))
                            {
                                checkPointTypeDict[item][ExplorationSystem.CheckPointEnum.Empty] += mapEmptyGroups[i].Weight;
                                checkPointWeightSum[item] += mapEmptyGroups[i].Weight;
                            }
                        }



                    }
                }
            }

            {
                foreach (var item in dropGroups)
                {
                    // Unlike the other group types, a duplicate drop key keeps the first group and
                    // discards the later one.
                    if (dropGroupDict.ContainsKey(item.resultKey))
                        Debug.Log("Wrong index duplicate: districtID " + id + " dropGroupKey " + item.resultKey);
                    else
                        dropGroupDict[item.resultKey] = item;
                }
            }

            // The zero block goes in first, so every distance resolves to some block, with a 0–0
            // range by default. An authored block starting at 0 overwrites it in the dictionary,
            // and both 0 list entries then map to that block.
            QualityRandomBlock block = default(QualityRandomBlock);
            block.startDistance = 0;
            block.minQuality = 0;
            block.maxQuality = 0;

            qualityRandomDistanceList.Add(0);
            qualityRandomBlockDict[0] = block;

            {
                foreach (var item in districtQualityConfig)
                {
                    qualityRandomDistanceList.Add(item.startDistance);
                    qualityRandomBlockDict[item.startDistance] = item;
                }
                qualityRandomDistanceList.Sort();
            }
        }

        /// <summary>
        /// Returns a result key from the monster bucket at the largest key not above distance. The
        /// scan starts at 0, so a distance below every key needs a bucket at 0; the dictionary
        /// indexer throws otherwise.
        /// </summary>
        public string GetRandomMonsterGroup(int distance)
        {
            int closeDist = 0;
            foreach (var item in monsterDistanceList)
            {
                if (distance >= item && item > closeDist)
                {
                    closeDist = item;
                }
            }
            return monsterRGDict[closeDist].GetRandomRes();

        }

        /// <summary>
        /// Same bucket rule as the monster lookup, over the pickup buckets.
        /// </summary>
        public string GetRandomPickupGroup(int distance)
        {
            int closeDist = 0;
            foreach (var item in pickupDistanceList)
            {
                if (distance >= item && item > closeDist)
                {
                    closeDist = item;
                }
            }

            return pickupRGDict[closeDist].GetRandomRes();

        }

        /// <summary>
        /// Same bucket rule as the monster lookup, over the event buckets.
        /// </summary>
        public string GetRandomEventGroup(int distance)
        {
            int closeDist = 0;
            foreach (var item in eventDistanceList)
            {
                if (distance >= item && item > closeDist)
                {
                    closeDist = item;
                }
            }
            return eventRGDict[closeDist].GetRandomRes();

        }

        /// <summary>
        /// These indexer lookups throw KeyNotFoundException for keys that Init did not load.
        /// </summary>
        public MonsterGroup GetMonsterGroup(string key)
        {
            return monsterGroupDict[key];
        }

        public DropGroup GetDropGroup(string key)
        {
            return dropGroupDict[key];
        }

        public PickupGroup GetPickupGroup(string key)
        {
            return pickupGroupDict[key];
        }

        /// <summary>
        /// Event groups skipped as passed in Init are not in this table.
        /// </summary>
        public MapEventGroup GetEventGroup(string key)
        {
            return eventGroupDict[key];
        }

        /// <summary>
        /// Finds the merged bucket the same way, then gives RandomSys the per-category weights and
        /// their precomputed total to choose a category. Example: Monster 6, PickUp 3, Event 0 and
        /// Empty 1 give a sum of 10.
        /// </summary>
        public ExplorationSystem.CheckPointEnum GetCheckPointType(int distance)
        {
            int closeDist = 0;
            foreach (var item in checkPointDistanceList)
            {
                if (distance >= item && item > closeDist)
                {
                    closeDist = item;
                }
            }
            return RandomSys.GetRandomResult(checkPointTypeDict[closeDist], checkPointWeightSum[closeDist]);

        }

        /// <summary>
        /// Uses the block with the largest start distance not above distance, or the 0 block if
        /// none, and wraps its min and max in a new QualityRandomConfig. Example: starts 0, 100 and
        /// 300 with distance 250 use the 100 block.
        /// </summary>
        public QualityRandomConfig GetBaseRandomQualityConfig(int distance)
        {
            int closeDist = 0;
            for (int i = 0; i < qualityRandomDistanceList.Count; i++)
            {
                if (distance >= qualityRandomDistanceList[i] && qualityRandomDistanceList[i] > closeDist)
                {
                    closeDist = qualityRandomDistanceList[i];
                }
            }

            var minBlock = qualityRandomBlockDict[closeDist];

            QualityRandomConfig configTemp = new QualityRandomConfig();
            configTemp.AddRange(minBlock.minQuality, minBlock.maxQuality);
            return configTemp;
        }
    }

}

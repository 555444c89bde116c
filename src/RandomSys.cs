/*
 * Picks keys by weight. The static GetRandomResult takes a plain weight dictionary, and
 * RandomGroup wraps weighted RandomBlocks with two optional rules. Under protect, a key is forced
 * after a set number of misses. Under no-repeat, each key is capped per run. A group is built from
 * blocks directly, by Clone or by GetGroupFromConfig, and needs RandomInit before any roll,
 * GetBlockByKey or NoRepeatBegin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alchemy
{
    public class RandomSys : MonoBehaviour
    {
        public static RandomSys Instance;

        void Awake()
        {
            Init();
        }

        void Init()
        {
            Instance = this;
        }

        /// <summary>
        /// Walks cumulative weights: with A=2 and B=3 and maxWeight 5, a roll of 0–1 gives A and
        /// 2–4 gives B. If maxWeight exceeds the sum of weights, the higher rolls give default(T).
        /// </summary>
        public static T GetRandomResult<T>(Dictionary<T, int> weightDict, int maxWeight)
        {
            int _num = 0;
            int _range = UnityEngine.Random.Range(0, maxWeight);

            foreach (T key in weightDict.Keys)
            {
                _num += weightDict[key];
                if (_range < _num)
                    return key;
            }

            return default(T);
        }
    }

    public class RandomGroup<T>
    {
        [Serializable]
        public class Config
        {
            public string key;
            public RandomBlock<T>[] randomBlocks;
        }

        public string key;
        public List<RandomBlock<T>> randomBlocks;
        /// <summary>
        /// Sum of all block weights, the exclusive upper bound of each roll.
        /// </summary>
        int maxRandomValue = 0;
        public Dictionary<T, int> keyWeightDict;
        private Dictionary<T, RandomBlock<T>> keyBlockDict;

        private bool hasProtect = false;
        private Dictionary<T, int> protectCounter;
        private Dictionary<T, int> protectTargetCount;
        private Dictionary<T, int> resRecordDic;
        private int repeatMaxCount;
        private bool noRepeatOn = false;

        public RandomGroup()
        {
            randomBlocks = new List<RandomBlock<T>>();
        }

        /// <summary>
        /// With duplicate result keys, the later block replaces the earlier one in both
        /// dictionaries, but both weights still add to maxRandomValue. A roll can then pass every
        /// key and return default with returnDefaultKey true.
        /// </summary>
        public void RandomInit()
        {
            maxRandomValue = 0;
            keyWeightDict = new Dictionary<T, int>();
            resRecordDic = new Dictionary<T, int>();
            keyBlockDict = new Dictionary<T, RandomBlock<T>>();

            foreach (RandomBlock<T> block in randomBlocks)
            {
                maxRandomValue += block.weight;
                keyWeightDict[block.resultKey] = block.weight;
                keyBlockDict[block.resultKey] = block;
                // Only blocks with protectCount above 0 get counters; other keys are never forced.
                if (block.protectCount > 0)
                {
                    hasProtect = true;

                    if (protectCounter == null) protectCounter = new Dictionary<T, int>();
                    protectCounter[block.resultKey] = 0;

                    if (protectTargetCount == null) protectTargetCount = new Dictionary<T, int>();
                    protectTargetCount[block.resultKey] = block.protectCount;
                }
            }
        }

        public T GetRandomRes()
        {
            bool _invalid;
            return GetRandomRes(out _invalid);
        }

        public T GetRandomRes(out bool returnDefaultKey)
        {
            // keyWeightDict is null until RandomInit runs, so this check cannot stand in for it.
            if (keyWeightDict.Count == 0)//没有内容
            {
                Debug.Log("RandomGroup Count is zero");
                returnDefaultKey = true;
                return default;
            }

            if (hasProtect)//如果存在保护，查询保护达到次数，达到的就直接出来，返回该值
            {
                bool _gotProtectKey;
                T _protectKey = GetProtectRes(out _gotProtectKey);
                if (_gotProtectKey)
                {
                    // A forced key updates the protect counters but skips CheckRepeat, so it is
                    // not counted toward the no-repeat cap.
                    ProtectRecord(_protectKey);
                    returnDefaultKey = false;
                    return _protectKey;
                }
            }

            T _resKey = default;
            returnDefaultKey = true;
            // With no-repeat on, rolls repeat until CheckRepeat accepts the key; this loop only
            // ends because CheckRepeat clears the record once every key a roll can give is used up.
            do
            {
                int _add = 0;
                // If all weights are 0, Random.Range(0, 0) gives 0, no key matches, and default is
                // returned with returnDefaultKey true.
                int _range = UnityEngine.Random.Range(0, maxRandomValue);
                foreach (T key in keyWeightDict.Keys)   //循环判断是否=大于临界值，超过就返回
                {
                    _add += keyWeightDict[key];
                    if (_range < _add)
                    {
                        _resKey = key;
                        returnDefaultKey = false;
                        break;
                    }
                }
            } while (CheckRepeat(_resKey));
            //当触发不重复状态时，会一直获得随机值，直到获得的值不重

            ProtectRecord(_resKey);
            return _resKey;
        }

        public RandomBlock<T> GetBlockByKey(T key)
        {
            return keyBlockDict[key];
        }
        public Dictionary<T, int> GetWeightDict()
        {
            return keyWeightDict;
        }

        /// <summary>
        /// The copy has blocks and key only; it needs its own RandomInit before use.
        /// </summary>
        public RandomGroup<T> Clone()
        {
            RandomGroup<T> _newRG = new RandomGroup<T>();
            _newRG.key = key;
            foreach (RandomBlock<T> block in randomBlocks)
            {
                _newRG.randomBlocks.Add(block.Clone());
            }
            return _newRG;
        }

        public static RandomGroup<T> GetGroupFromConfig(Config config)
        {
            RandomGroup<T> _newRG = new RandomGroup<T>();
            foreach (var block in config.randomBlocks)
            {
                _newRG.randomBlocks.Add(block.Clone());
            }
            _newRG.key = config.key;
            return _newRG;
        }
        #region protect

        /// <summary>
        /// The key just produced resets to 0 and every other protected key counts one more miss.
        /// With protectCount 3 on X, three non-X results bring X's counter to 3, and the next call
        /// returns X without rolling.
        /// </summary>
        private void ProtectRecord(T resKey)
        {
            if (!hasProtect) return;

            foreach (T key in protectTargetCount.Keys)
            {
                if (key.Equals(resKey))
                {
                    protectCounter[key] = 0;
                }
                else
                {
                    protectCounter[key] += 1;
                }
            }
        }
        private T GetProtectRes(out bool gotProtectKey)
        {
            foreach (T key in protectCounter.Keys)
            {
                // Several keys can be due at once; the first one enumerated wins and the rest wait
                // for later calls.
                if (protectCounter[key] >= protectTargetCount[key])
                {
                    gotProtectKey = true;
                    return key;
                }
            }

            gotProtectKey = false;
            return default;
        }
        #endregion

        #region noRepeat
        /// <summary>
        /// resRecordDic is created by RandomInit, so that must run first.
        /// </summary>
        public void NoRepeatBegin(int maxRepeatCount)
        {
            resRecordDic.Clear();
            noRepeatOn = true;
            repeatMaxCount = maxRepeatCount;
        }
        public void NoRepeatEnd()
        {
            noRepeatOn = false;
            resRecordDic.Clear();
            repeatMaxCount = -1;
        }
        /// <summary>
        /// Returns true to reject the key. With cap 1 and keys A and B: A is accepted (A=1); a
        /// second A is rejected because B is unused; B is accepted (B=1). On the next call every
        /// key is at the cap, so the record is cleared and any roll is accepted.
        /// </summary>
        private bool CheckRepeat(T resKey)
        {
            if (!noRepeatOn) return false;
            // Once every key that a roll can give (weight above 0) has hit the cap, the record is
            // cleared and a new run begins.
            bool _allExist = true;
            foreach (T key in keyWeightDict.Keys)
            {
                if (keyWeightDict[key] > 0 && (!resRecordDic.ContainsKey(key) || resRecordDic[key] < repeatMaxCount))
                {
                    _allExist = false;
                }
            }
            if (_allExist)
            {
                resRecordDic.Clear();
            }

            // The clear above happens before the roll is recorded, so the last key of a run is
            // still accepted and the reset shows up on the following call.
            if (resRecordDic.ContainsKey(resKey)
                && resRecordDic[resKey] >= repeatMaxCount)
            {
                return true;
            }
            else
            {
                if (resRecordDic.ContainsKey(resKey))
                    resRecordDic[resKey] += 1;
                else
                    resRecordDic[resKey] = 1;

                return false;
            }
        }
        #endregion
    }

    [Serializable]
    public class RandomBlock<T>
    {
        /// <summary>
        /// Returned by a roll; also the key of the group's dictionaries.
        /// </summary>
        public T resultKey;
        public int weight;
        /// <summary>
        /// Misses allowed before this key is forced; 0 or less turns protection off for it.
        /// </summary>
        public int protectCount;

        public RandomBlock<T> Clone()
        {
            var _newBlock = new RandomBlock<T>();
            _newBlock.weight = weight;
            _newBlock.protectCount = protectCount;
            _newBlock.resultKey = resultKey;
            return _newBlock;

        }
    }
}

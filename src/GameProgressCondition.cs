/*
 * A single condition tested against the shared string progress table in GameProgressSystem, plus a
 * static helper that passes only when every condition in an array passes. Numeric condition types
 * parse the stored text as a float and compare it with value.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Alchemy
{
    [Serializable]
    public struct GameProgressCondition
    {
        public GameProgressConditionEnum type;
        public string key;
        public float value;

        public bool IsUnlock()
        {
            // AllTrue and AllFalse ignore key and value entirely.
            if (type == GameProgressConditionEnum.AllTrue) return true;
            if (type == GameProgressConditionEnum.AllFalse) return false;

            // BoolOnce passes only the first time: it records the key as true as a side effect, so
            // every later check fails. Because the array check stops at the first failure, a
            // BoolOnce placed after a failing condition is not used up.
            if (key != null && type == GameProgressConditionEnum.BoolOnce)
            {
                if (!GameProgressSystem.Instance.GameProgressDict.ContainsKey(key))
                {
                    GameProgressSystem.Instance.GameProgressDict[key] = true.ToString();
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // For every other type, a null key or a key absent from progress fails.
            if (key == null) return false;
            if (!GameProgressSystem.Instance.GameProgressDict.ContainsKey(key)) return false;

            // Bool matches the exact text of true ("True"). Any other text falls through and
            // fails.
            if (type == GameProgressConditionEnum.Bool)
            {
                if (GameProgressSystem.Instance.GameProgressDict[key] == true.ToString())
                {
                    return true;
                }
            }

            // Example: a stored "5" with value 3 passes ValueGreaterThan and fails ValueLessThan.
            // Stored text that is not a number throws FormatException.
            if (type == GameProgressConditionEnum.ValueGreaterThan)
            {
                return float.Parse(GameProgressSystem.Instance.GameProgressDict[key]) > value;
            }
            if (type == GameProgressConditionEnum.ValueLessThan)
            {
                return float.Parse(GameProgressSystem.Instance.GameProgressDict[key]) < value;
            }
            if (type == GameProgressConditionEnum.ValueEqual)
            {
                return float.Parse(GameProgressSystem.Instance.GameProgressDict[key]) == value;
            }
            if (type == GameProgressConditionEnum.ValueGreaterThanOrEqual)
            {
                return float.Parse(GameProgressSystem.Instance.GameProgressDict[key]) >= value;
            }
            if (type == GameProgressConditionEnum.ValueLessThanOrEqual)
            {
                return float.Parse(GameProgressSystem.Instance.GameProgressDict[key]) <= value;
            }


            return false;
        }

        public static bool IsUnlock(GameProgressCondition[] conditions)
        {
            // Null or empty arrays pass; otherwise conditions are checked in order and checking
            // stops at the first failure.
            if (conditions == null || conditions.Length == 0) return true;
            foreach (GameProgressCondition condition in conditions)
            {
                if (!condition.IsUnlock())
                {
                    return false;
                }
            }
            return true;
        }
    }
}

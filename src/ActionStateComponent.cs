/*
 * Per-entity store of active action state keys and their scratch data. The data is a map from key
 * to named float lists, which ActionStateSystem reads for timing and one-shot flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alchemy
{
    [Serializable]
    public class ActionStateComponent : BaseComponent
    {
        public List<string> actionKeyList;
        public Stack<string> curFrameNewActionKeys;
        public Dictionary<string, Dictionary<string, List<float>>> actionDiyDatas;

        public override void Init()
        {
            base.Init();
            actionKeyList = new List<string>();
            actionDiyDatas = new Dictionary<string, Dictionary<string, List<float>>>();
            curFrameNewActionKeys = new Stack<string>();
        }

        /// <summary>
        /// 添加行动状态
        /// </summary>
        /// <param name="key"></param>
        public void AddActionKey(string key)
        {
            if (!actionKeyList.Contains(key))
            {
                actionKeyList.Add(key);
            }
            // Runs even when the key is already listed, so re-adding a key restarts CurTime at 0
            // and drops earlier data such as funInvokeData.
            actionDiyDatas[key] = new Dictionary<string, List<float>>();
            actionDiyDatas[key]["CurTime"] = new List<float>();
            actionDiyDatas[key]["CurTime"].Add(0);
        }

        /// <summary>
        /// 获取行动状态自定义数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Dictionary<string, List<float>> GetDiyDatas(string key)
        {
            // Throws KeyNotFoundException for a key that was never added.
            return actionDiyDatas[key];
        }
    }
}

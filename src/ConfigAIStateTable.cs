/*
 * Asset holding one AI state table: a key, a description and an ordered list of state configs. At
 * load, AISystem turns it into AIState nodes and fixed random groups, both indexed by position in
 * stateConfigs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/AITable")]
    public class ConfigAIStateTable : ScriptableObject
    {
        public string key;
        public string description;
        public List<AIStateConfig> stateConfigs;

        void OnDisable()
        {
        }

        public List<AIState> InitTable()
        {
            List<AIState> retList = new List<AIState>();
            for(int i=0;i<stateConfigs.Count;i++)
            {
                AIState curState = new AIState();
                curState.PasteFromConfig(stateConfigs[i]);
                // Positions double as state indices, so nextStateIndex and random group members
                // refer to places in this list.
                curState.SetLocal(key,i);
                retList.Add(curState);
            }
            return retList;
        }

        public Dictionary<int, AISystem.RandomGroup> GetFixRandomGroup()
        {
            Dictionary<int, AISystem.RandomGroup> ret = new Dictionary<int, AISystem.RandomGroup>();
            for (int i = 0; i < stateConfigs.Count; i++)
            {
                // Only group numbers above 0 form groups, matching RunTable's test. Example:
                // groups 0, 1, 1, 2 with weights 4, 3, 1, 5 give group 1, holding states 1 and 2
                // with a total of 4, and group 2, holding state 3 with a total of 5.
                if (stateConfigs[i].randomGroupIndex > 0)
                {
                    int index = stateConfigs[i].randomGroupIndex;
                    if (!ret.ContainsKey(index))
                    {
                        ret[index] = new AISystem.RandomGroup();
                    }
                    ret[index].Add(i, stateConfigs[i].randomWeight);
                }
            }
            return ret;
        }

        void CheckLoopState()
        {
            foreach (AIStateConfig val in stateConfigs)
            {
                if (val.actionKey == AIActionEnum.TableLoop)
                {
                    return;
                }
            }
            AIStateConfig loopStateConfig = new AIStateConfig();
            loopStateConfig.enterConKey = AIConditionEnum.AllTrue;
            loopStateConfig.exitConKey = AIConditionEnum.AllTrue;
            loopStateConfig.actionKey = AIActionEnum.TableLoop;
            stateConfigs.Add(loopStateConfig);
        }
    }
}

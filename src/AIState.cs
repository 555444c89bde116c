/*
 * One node of an AI state table. It stores the action and the enter and exit conditions copied
 * from config, and dispatches them through the shared action and condition registries. AISystem
 * pushes nodes onto an AIComponent's stack, runs ExcuteAction, then runs AfterExcute, which tests
 * the exit condition and either pops back to the parent or swaps in the next state. Each node is
 * built once per table at load, and the same instance is pushed for every entity using that table,
 * so it keeps no per-entity data.
 */
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// 行为决策节点
    /// </summary>
    public class AIState
    {
        #region 发出ai初始化表需求的配置方传入的属性
        AIActionEnum actionKey;
        string[] actionParams;
        AIConditionEnum enterConKey;
        string[] enterParams;
        AIConditionEnum exitConKey;
        string[] exitParams;
        public AIStateExitType exitType;
        int nextStateIndex;
        int randomGroupIndex;
        int randomWeight;
        bool checkStateEnterInGroup;

        public AIActionEnum ActionKey => actionKey;
        public string[] ActionParams => actionParams;
        public AIConditionEnum EnterConKey => enterConKey;
        public string[] EnterParams => enterParams;
        public AIConditionEnum ExitConKey => exitConKey;
        public string[] ExitParams => exitParams;
        public AIStateExitType ExitType => exitType;
        public int NextStateIndex => nextStateIndex;
        public int RandomGroupIndex => randomGroupIndex;
        public int RandomWeight => randomWeight;
        public bool CheckStateEnterInGroup => checkStateEnterInGroup;
        #endregion

        string tableKey;
        int stateIndex;

        /// <summary>
        /// Array fields are assigned by reference, so they share their arrays with the config
        /// object.
        /// </summary>
        public void PasteFromConfig(AIStateConfig aiStateConfig)
        {
            actionKey = aiStateConfig.actionKey;
            actionParams = aiStateConfig.actionParams;
            enterConKey = aiStateConfig.enterConKey;
            enterParams = aiStateConfig.enterParams;
            exitConKey = aiStateConfig.exitConKey;
            exitParams = aiStateConfig.exitParams;
            exitType = aiStateConfig.exitType;
            nextStateIndex = aiStateConfig.nextStateIndex;
            randomGroupIndex = aiStateConfig.randomGroupIndex;
            randomWeight = aiStateConfig.randomWeight;
            checkStateEnterInGroup = aiStateConfig.checkStateEnterInGroup;
        }

        public bool CheckCanEnter(AIComponent aiCom, Entity entityGB)
        {
            // The dictionary indexer throws KeyNotFoundException if the key has no entry in
            // conditionDict.
            return AIConditionBase.conditionDict[enterConKey](aiCom, entityGB, enterParams);
        }

        public bool CheckCanExit(AIComponent aiCom, Entity entityGB)
        {
            return AIConditionBase.conditionDict[exitConKey](aiCom, entityGB, exitParams);
        }

        public void EntryOn(AIComponent aiCom, Entity entityGB)
        {
            AIActionBase.actionDict[actionKey].EntryOn(aiCom, entityGB, actionParams);
        }

        public void ExitOn(AIComponent aiCom, Entity entityGB)
        {
            AIActionBase.actionDict[actionKey].ExitOn(aiCom, entityGB, actionParams);
        }

        /// <summary>
        /// Records the owning table and this node's position in it; AfterExcute uses tableKey to
        /// resolve nextStateIndex.
        /// </summary>
        public void SetLocal(string tableKey, int stateIndex)
        {
            this.tableKey = tableKey;
            this.stateIndex = stateIndex;
        }

        public void ExcuteAction(AIComponent aiCom, Entity entityGB)
        {
            AIActionBase.actionDict[actionKey].Excute(aiCom, entityGB, actionParams);
        }

        /// <summary>
        /// Any exit type other than the two handled here only runs ExitOn and leaves the state on
        /// the stack.
        /// </summary>
        public void AfterExcute(AIComponent aiCom, Entity entityGB)
        {
            if (CheckCanExit(aiCom, entityGB))
            {
                ExitOn(aiCom, entityGB);
                // ExitTable pops this state and re-checks the parent's exit right away, so
                // a chain of states can unwind in one call.
                if (exitType == AIStateExitType.ExitTable)
                {
                    aiCom.stateTree.Pop();
                    if (aiCom.stateTree.Count > 0)
                    {
                        aiCom.stateTree.Peek().AfterExcute(aiCom, entityGB);
                    }
                }
                else if (exitType == AIStateExitType.StateWithoutCon)
                {
                    // The replacement is pushed through AddState so its EntryOn runs.
                    // nextStateIndex is a position in this node's own table.
                    aiCom.stateTree.Pop();
                    AIState nextState = AISystem.Instance.StateTableDict[this.tableKey][nextStateIndex];
                    aiCom.AddState(nextState, entityGB);
                }
            }
        }
    }
}

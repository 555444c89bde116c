/*
 * Defines the data an AI state table is built from: what a state does, the conditions for entering
 * and leaving it, and where control goes when it exits. Each AIStateConfig row carries positional
 * string parameters for its action and for both conditions, and the Tooltip texts say which slot
 * (P0, P1) each kind uses. AIConditionFun is the shape of a condition check: it takes the AI
 * component, the entity and one condition's string parameters, and returns whether the check
 * passes.
 */
using System;
using UnityEngine;

namespace Alchemy
{
    public enum AIActionEnum
    {
        TableLoop=0,        //执行表
        NormalAttack,       //执行普通攻击（P0:无）
        [Tooltip("P0 tableKey")]
        EnterNextTable,     //进入下个表（P0:下个表的key）
        [Tooltip("P0 SkillEnumString")]
        ReleaseSkill,      //执行指定战斗技能（P0：技能枚举）
    }

    public enum AIConditionEnum
    {
        /// <summary>
        /// Being zero, AllTrue is the enter and exit condition of any AIStateConfig whose condition
        /// fields keep their default value.
        /// </summary>
        AllTrue=0,        //总返回True(P:无)
        AllFalse,         //总返回False（P：无）
        [Tooltip("P0 SkillEnumString")]
        IsSkillRelease,    //指定战斗技能是否可释放（P0: 技能枚举）
        [Tooltip("P0 HPPercent 0-100;P1 HPValue;")]
        PartnerHpLessThan,     //友方血量低于（P0:HPPercent，P1：HPValue）
    }

    public delegate bool AIConditionFun(AIComponent target,Entity entityGB,string[] param);

    public enum AIStateExitType
    {
        /// <summary>
        /// Being zero, ExitTable is the exit behaviour of any AIStateConfig whose exitType is left
        /// at its default.
        /// </summary>
        [Tooltip("退出当前Table,执行上一个State的ExiteCheck")]
        ExitTable=0,    //退出当前状态表
        [Tooltip("根据nextStateIndex跳转到同个Table的另一个State,忽略State的EnterCon直接进入")]
        StateWithoutCon,
        [Tooltip("根据nextStateIndex执行同个Table的另一个State的EnterCon,不通过则退出当前Table")]
        StateTryOrExit,
        [Tooltip("根据nextStateIndex执行同个Table的另一个State的EnterCon,不通过则按顺序再跑一遍当前Table")]
        StateTryOrLoop,
        [Tooltip("按顺序再跑一遍当前Table")]
        LoopTable,   //重新执行一遍当前状态表
    }

    /// <summary>
    /// AI状态配置结构体
    /// </summary>
    [Serializable]
    public struct AIStateConfig
    {
        /// <summary>行为类型 </summary>
        public AIActionEnum actionKey;

        /// <summary>行为参数 </summary>
        public string[] actionParams;

        /// <summary>进入判断条件</summary>
        public AIConditionEnum enterConKey;
        /// <summary>进入判断参数 </summary>
        public string[] enterParams;

        /// <summary>退出判断条件 </summary>
        public AIConditionEnum exitConKey;

        /// <summary>退出判断参数 </summary>
        public string[] exitParams;

        /// <summary>退出行为</summary>
        public AIStateExitType exitType;

        /// <summary>下一个State的Index</summary>
        public int nextStateIndex;

        /// <summary>随机组的Index,不参与随机则为0</summary>
        public int randomGroupIndex;

        /// <summary>同组下随机权重</summary>
        public int randomWeight;

        public bool checkStateEnterInGroup;
    }

    
}

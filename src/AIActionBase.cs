/*
 * Defines the AI action hooks and a static registry that maps each AIActionEnum to one shared
 * action instance. AIState looks actions up here, so a single instance serves every state and
 * every entity that uses that key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class AIActionBase
    {
        public static Dictionary<AIActionEnum, AIActionBase> actionDict = new Dictionary<AIActionEnum, AIActionBase>
        {
            { AIActionEnum.TableLoop, new AIActionTableLoop() },
            { AIActionEnum.NormalAttack, new AIActionNormalAttack() },
            { AIActionEnum.EnterNextTable, new AIActionEnterNextTable() },
            { AIActionEnum.ReleaseSkill, new AIActionReleaseSkill() },
        };

        public virtual void EntryOn(AIComponent com, Entity entityGB, string[] actionParam)
        { }

        public virtual void ExitOn(AIComponent com, Entity entityGB, string[] actionParam)
        { }

        public virtual void Excute(AIComponent com, Entity entityGB, string[] actionParam)
        { }
    }
}

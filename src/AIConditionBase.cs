/*
 * Maps each AIConditionEnum to a static predicate that AIState calls to decide entry and exit.
 * Every predicate takes the AI component, the entity and the string parameters from the state
 * table config. The skill and partner checks return false when the entity has no
 * CharacterComponent, but malformed parameters still throw from the parse calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class AIConditionBase
    {
        public static Dictionary<AIConditionEnum, AIConditionFun> conditionDict = new Dictionary<AIConditionEnum, AIConditionFun>
        {
            { AIConditionEnum.AllTrue, new AIConditionFun( AllTrue ) },
            { AIConditionEnum.AllFalse, new AIConditionFun( AllFalse ) },
            { AIConditionEnum.IsSkillRelease, new AIConditionFun( IsSkillRelease ) },
            { AIConditionEnum.PartnerHpLessThan, new AIConditionFun( PartnerHpLessThan ) },
        };

        public static bool AllTrue(AIComponent target, Entity entityGB, string[] param)
        {
            return true;
        }

        public static bool AllFalse(AIComponent target, Entity entityGB, string[] param)
        {
            return false;
        }

        /// <summary>
        /// isSkillRelease	{技能key}	技能是否可用。isSkillRelease,Passive02
        /// </summary>
        /// <param name="target"></param>
        /// <param name="entityGB"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static bool IsSkillRelease(AIComponent target, Entity entityGB, string[] param)
        {
            CharacterComponent cc = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            if (cc == null)
            {
                return false;
            }
            // Throws if param is empty or if its first entry names no SkillEnum member; a
            // character lacking that skill yields false.
            SkillEnum skillKeyReal = (SkillEnum)System.Enum.Parse(typeof(SkillEnum), param[0]);
            foreach (SkillData sd in cc.skillList)
            {
                if (sd.skillKey == skillKeyReal)
                {
                    // The first skill with the key decides the result, and IsReleasableThisRound
                    // is given the owning character.
                    return sd.IsReleasableThisRound(cc);
                }
            }
            return false;
        }

        /// <summary>
        /// partnerHpLessThan	{具体少于的百分比}	partner血量小于对应值。partnerHpLessThan,30
        /// </summary>
        /// <param name="target"></param>
        /// <param name="entityGB"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static bool PartnerHpLessThan(AIComponent target, Entity entityGB, string[] param)
        {
            CharacterComponent cc = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            if(cc==null)
            {
                return false;
            }
            if(param.Length==0)
            {
                return false;
            }
            // The first parameter is a percentage, so "30" gives 0.3.
            float percentLimit = float.Parse(param[0]) * 0.01f;
            // The optional second parameter is an absolute health floor. Left at 0, a partner at
            // or below 0 health still makes the check true.
            float valueLimit = 0;
            if(param.Length>1)
            {
                valueLimit = float.Parse(param[1]);
            }
            // Returns true as soon as any partner meets either limit; an empty partner group gives
            // false.
            foreach(CharacterComponent item in cc.battleData.GetPartnerGroup(cc))
            {
                if((item.attribute.health / item.attribute.maxHealth)<=percentLimit)
                {
                    return true;
                }
                if (item.attribute.health <= valueLimit)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

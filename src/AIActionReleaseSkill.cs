/*
 * Action that releases the skill named by its first parameter. It follows the same
 * find-target-then-release path as the normal attack action, but the skill key comes from config.
 */
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace Alchemy
{
    public class AIActionReleaseSkill : AIActionBase
    {
        public override void EntryOn(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }

        public override void ExitOn(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }

        public override void Excute(AIComponent com, Entity entityGB, string[] actionParam)
        {
            CharacterComponent characterCom = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            if (characterCom == null)
            {
                return;
            }
            // Enum.Parse is case-sensitive and throws if the text names no SkillEnum member,
            // before any skill is looked up.
            SkillEnum skillKeyReal = (SkillEnum)System.Enum.Parse(typeof(SkillEnum), actionParam[0]);
            foreach (SkillData sd in characterCom.skillList)
            {
                // Only the first matching skill is released; if no skill matches, nothing happens.
                if (sd.skillKey == skillKeyReal)
                {
                    Vector2Int targets = SkillBase.skillDict[skillKeyReal].AISelectTarget(sd, characterCom);
                    BattleSystem.Instance.ReleaseSkill(targets, sd, characterCom);
                    return;
                }
            }
            
        }
    }
}

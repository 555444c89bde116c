/*
 * Action that makes a character use its normal attack. It finds that skill in the character's
 * skill list, lets the skill pick a target cell, and hands both to the battle system.
 */
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// 普通攻击
    /// </summary>
    public class AIActionNormalAttack : AIActionBase
    {
        public override void EntryOn(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }

        public override void ExitOn(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }

        public override void Excute(AIComponent com, Entity entityGB, string[] actionParam)
        {
            CharacterComponent cc = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            if(cc==null)
            {
                return;
            }
            // Only the first entry with the normal-attack key is used, and actionParam is not
            // read. A character without that skill does nothing.
            foreach (SkillData sd in cc.skillList)
            {
                if (sd.skillKey == SkillEnum.Skill01_NormalAttack)
                {
                    Vector2Int target = SkillBase.skillDict[SkillEnum.Skill01_NormalAttack].AISelectTarget(sd, cc);
                    BattleSystem.Instance.ReleaseSkill(target, sd, cc);
                    return;
                }
            }
        }
    }
}

/*
 * A passive skill that gives its holder a shield at the start of every round. The shield is 5 plus
 * 1% of max health plus 10% of the heal attribute, applied through HealSettle as a shield heal.
 * Level does not change the amount. The description methods show either the formula or the current
 * truncated value.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
namespace Alchemy
{
    public class Skill15 : SkillBase//回合开始触发的生成护盾
    {
        private float healthTransRate = 0.01f;
        private float healTransRate = 0.1f;
        private float defaultValue = 5;
        public Skill15()
        {
            key = SkillEnum.Skill15_SheildGenerate;
            name = "霜寒体";
            commonDescription = "每回合生成一定的护盾，护盾量随治疗和生命增加";
            passiveSkill = true;
        }

        public override string GetDescription(SkillData skillData)
        {
            // Any level above 0 shows the same fixed factors; level does not scale them.
            if (skillData.level > 0)
            {
                return string.Format("每回合生成一定的护盾;护盾量为{0}+{1}倍生命+{2}倍治疗",defaultValue,healthTransRate,healTransRate);
            }
            return commonDescription;
        }
        public override string GetEffectGradeName(SkillData skillData)
        {
            return name + "等级+1";
        }
        public override string GetEffectGradeDescription(SkillData skillData)
        {
            return commonDescription;
        }
        public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            // Example: maxHealth 200 and heal 30 give 5 + 2 + 3 = 10. The result is truncated to
            // an int for display only.
            int sheildSum = (int)(defaultValue + healthTransRate * attribute.maxHealth + healTransRate * attribute.heal);
            return string.Format("每回合生成一定的护盾,护盾量随治疗和生命增加;当前护盾量为{0}", sheildSum);
        }
        public override void OnRoundStart(SkillData skillData, CharacterComponent releaser, ref bool waitInRoundStart)
        {

            // Same formula as the display but unrounded, so the granted shield can carry a
            // fraction.
            float sheild = defaultValue + healthTransRate * releaser.attribute.maxHealth + healTransRate * releaser.attribute.heal;
            BattleSystem.Instance.HealSettle(releaser, skillData, releaser, sheild, HealType.sheild);
            // The releaser is both the source and the target of the shield.
            BattleSystem.Instance.ClearPriorityHeadBoardLater(2f);
        }
        public override string GetShortName()
        {
            return "霜体";
        }
        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Water];
        }
    }
}

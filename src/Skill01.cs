/*
 * Defines the plain attack: a single-enemy skill whose damage equals the caster's attack.
 * GetDamageDict01 splits that damage through protect links, and BattleSystem settles it as primary
 * damage. Its name, text and icon overrides return fixed values or use the attack figure directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class Skill01 : SkillBase
    {
        public Skill01() : base()
        {
            key = SkillEnum.Skill01_NormalAttack;
            name = "普通攻击";
            commonDescription = "造成等同于攻击力的伤害";
            targetType = TargetTypeEnum.SingleEnemy;
            actionStateKey = "SkillRelease01";
        }

        public override bool IsSkillTarget(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            // Valid only on a tile holding a character of another group.
            return IsSkillTarget01(skillData, releaser, targetPos);
        }

        /// <summary>
        /// 造成技能逻辑效果
        /// </summary>
        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            float damage = caster.attribute.attack;
            // A target with a protect link hands the amount to that link's AddDamage, so the keys
            // of this dictionary can differ from targets.
            Dictionary<CharacterComponent, float> damageDict = GetDamageDict01(targets, damage);
            foreach (var item in damageDict.Keys)
            {
                BattleSystem.Instance.DamageSettle(item, skillData, caster, damageDict[item], DamageType.Primary);
            }
        }

        public override string GetSkillDataName(SkillData skillData)
        {
            return name;
        }

        public override string GetShortName()
        {
            return "攻击";
        }

        public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            // The cast to int truncates, e.g. attack 57.9 shows as 57.
            return string.Format("造成{0}物理伤害", (int)(attribute.attack));
        }

        public override Color GetIconColor()
        {
            return new Color32(67, 67, 67, 255);
        }
    }
}

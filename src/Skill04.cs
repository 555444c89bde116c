/*
 * Implements a single-target water skill whose damage multiplier and freeze chance come from
 * per-level tables indexed by skillData.level - 1, valid for levels 1 to 4. A "Freeze" key in
 * skillData.paramDict adds a chance to freeze each damaged target for a fixed number of rounds.
 * SkillCalculate applies the damage and the freeze, the text methods describe the same two
 * variants, and the target methods favour enemies weak to water.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class Skill04 : SkillBase
    {
        public Skill04() : base()
        {
            key = SkillEnum.Skill04_ConeOfCold;
            name = "刺骨寒";
            commonDescription = "水属性伤害";
            targetType = TargetTypeEnum.SingleEnemy;
            actionStateKey = "SkillRelease01";
        }
        /// <summary>
        /// Hit multiplier per level, with index 0 for level 1; attack 100 at level 3 hits for 150.
        /// </summary>
        float[] damageRate01 = new float[] { 1f, 1.2f, 1.5f, 1.8f };

        int freezeRound = 2;
        /// <summary>
        /// Percent freeze chance per level, compared with Random.Range(0, 100), which yields 0 to
        /// 99; level 1 freezes on rolls 0 to 19.
        /// </summary>
        int[] freezeRate01 = new int[] { 20, 30, 40, 50 };

        public override bool IsSkillTarget(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget01(skillData, releaser, targetPos);
        }

        /// <summary>
        /// 造成技能逻辑效果
        /// </summary>
        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            float damage = caster.attribute.attack * damageRate01[skillData.level - 1];

            Dictionary<CharacterComponent, float> damageDict = GetDamageDict01(targets, damage);
            foreach (var item in damageDict.Keys)
            {
                // Only positive shares are settled as water damage and can freeze; shares of zero
                // after protect links are skipped entirely.
                if (damageDict[item] > 0)
                {
                    BattleSystem.Instance.DamageSettle(item, skillData, caster, damageDict[item], DamageType.Water);

                    if (skillData.paramDict.ContainsKey("Freeze"))
                    {
                        // Each damaged target rolls separately. The freeze buff gets only a
                        // leftRound parameter and no caster.
                        if (UnityEngine.Random.Range(0, 100) < freezeRate01[skillData.level - 1])
                        {
                            BuffBase buff = BuffBase.CreateBuff(BuffEnum.Buff03_Freeze);
                            Dictionary<string, string> buffParamDict = new Dictionary<string, string>();
                            buffParamDict["leftRound"] = freezeRound.ToString();
                            buff.SetParam(buffParamDict);
                            item.AddBuff(buff);
                        }
                    }
                }
            }
        }

        public override string GetShortName()
        {
            return "骨寒";
        }

        public override string GetSkillDataName(SkillData skillData)
        {
            // Appends the level's entry from numberTranDict01, so the level must be a key of that
            // table.
            return "刺骨寒" + AlchemySystem.numberTranDict01[skillData.level];
        }

        public override string GetDescription(SkillData skillData)
        {
            int level = skillData.level;
            if (skillData.paramDict.ContainsKey("Freeze"))
            {
                return string.Format("对单体造成{0}倍冰属伤害,{1}%概率冻结对象{2}回合", damageRate01[level - 1], freezeRate01[skillData.level - 1], freezeRound);
            }
            else
            {
                return string.Format("对单体造成{0}倍冰属伤害", damageRate01[level - 1]);
            }
        }

        public override string GetEffectGradeName(SkillData skillData)
        {
            // A level of 0 or below marks an upgrade item; an item without "Freeze" gets an empty
            // name.
            if (skillData.level <= 0)
            {
                if (skillData.paramDict.ContainsKey("Freeze"))
                {
                    return "刺骨寒+冻结";
                }
                return "";
            }
            return name + "等级+1";
        }

        /// <summary>
        /// Describes the freeze effect only for upgrade items (level 0 or below) that carry
        /// "Freeze"; all other data show the common description.
        /// </summary>
        public override string GetEffectGradeDescription(SkillData skillData)
        {
            int level = skillData.level;
            if (level > 0)
            {
                return commonDescription;
            }
            else
            {
                if (skillData.paramDict.ContainsKey("Freeze"))
                {
                    return string.Format("刺骨寒概率附带冻结效果，持续{0}回合", freezeRound);
                }
            }
            return commonDescription;
        }

        /// <summary>
        /// Multiplies the level's rate by the given attack and truncates to int. For example,
        /// attack 100 at level 4 shows 180 damage and a 50% freeze for 2 rounds.
        /// </summary>
        public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            string output;
            int level = skillData.level;
            float attack = attribute.attack;
            if (skillData.paramDict.ContainsKey("Freeze"))
            {
                output = string.Format("对单体造成{0}冰属伤害,{1}%概率冻结对象{2}回合", (int)(damageRate01[level - 1] * attack), freezeRate01[skillData.level - 1], freezeRound);
            }
            else
            {
                output = string.Format("对单体造成{0}冰属伤害", (int)(damageRate01[level - 1] * attack));
            }
            return output;
        }
        /// <summary>
        /// Uses the water entry of the shared element color table.
        /// </summary>
        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Water];
        }

        public override CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            // Returns the first enemy, in group order, whose water resistance is -30 or less or
            // strictly below each of its other four resistances. Ties fail, and null means no
            // enemy qualifies.
            foreach (var target in releaser.battleData.GetEnemyGroup(releaser))
            {
                if (target.attribute.waterResistance <= -30)
                {
                    return target;
                }
                else
                {
                    if (target.attribute.waterResistance < target.attribute.primaryResistance && target.attribute.waterResistance < target.attribute.airResistance && target.attribute.waterResistance < target.attribute.fireResistance && target.attribute.waterResistance < target.attribute.thunderResistance)
                    {
                        return target;
                    }
                }
            }
            return null;
        }

        public override bool IsSuitableTarget(SkillData skillData, CharacterComponent releaser, CharacterComponent enermy)
        {
            // Applies the same rule as GetSuitableTarget to one enemy.
            if (enermy.attribute.waterResistance <= -30)
            {
                return true;
            }
            else
            {
                if (enermy.attribute.waterResistance < enermy.attribute.primaryResistance && enermy.attribute.waterResistance < enermy.attribute.airResistance && enermy.attribute.waterResistance < enermy.attribute.fireResistance && enermy.attribute.waterResistance < enermy.attribute.thunderResistance)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Implements a single-target fire skill whose damage multiplier, burn chance and burn strength
 * come from per-level tables indexed by skillData.level - 1, so levels 1 to 4 are the valid range.
 * The "Burn" and "Improve" entries in skillData.paramDict choose among three variants: base (a
 * chance to burn), "Damage" (a higher hit with no burn) and "Buff" (a lower hit with a certain,
 * longer and stronger burn). SkillCalculate applies the effects, and the text methods follow the
 * same branches for display. AddParam merges upgrade items into the data, and the target methods
 * pick enemies weak to fire.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class Skill03 : SkillBase
    {
        public Skill03() : base()
        {
            key = SkillEnum.Skill03_RedLotus;
            name = "红莲火";
            commonDescription = "造成火属性伤害";
            targetType = TargetTypeEnum.SingleEnemy;
            actionStateKey = "SkillRelease01";
        }
        /// <summary>
        /// Per-level hit multipliers: damageRate01 for the base variant, damageRate02 with Improve
        /// "Damage", and damageRate03 with Improve "Buff". Index 0 is level 1.
        /// </summary>
        float[] damageRate01 = new float[] { 1f, 1.2f, 1.5f, 1.8f };
        float[] damageRate02 = new float[] { 1f, 1.3f, 1.7f, 2.2f };
        float[] damageRate03 = new float[] { 0.6f, 0.8f, 1f, 1.2f };
        /// <summary>
        /// Percent chance to burn per level, compared against Random.Range(0, 100), which yields 0
        /// to 99; the value 100 at levels 3 and 4 therefore always burns.
        /// </summary>
        int[] burnAddRate = new int[] { 50, 75, 100, 100 };
        /// <summary>
        /// Burn damage per round as a fraction of the caster's attack: 01 for the base variant, 02
        /// for "Buff".
        /// </summary>
        float[] burnDamageRate01 = new float[] { 0.2f, 0.3f, 0.4f, 0.5f };
        float[] burnDamageRate02 = new float[] { 0.4f, 0.5f, 0.6f, 0.7f };

        /// <summary>
        /// Base burn length in rounds; the "Buff" variant adds one.
        /// </summary>
        int burnRound = 3;

        public override bool IsSkillTarget(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget01(skillData, releaser, targetPos);
        }

        /// <summary>
        /// 造成技能逻辑效果
        /// </summary>
        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            // Example with attack 100 at level 2: the base hit is 120, "Damage" gives 130 and
            // "Buff" gives 80. The Improve check replaces the base value even when no "Burn" key
            // is present.
            float damage = caster.attribute.attack * damageRate01[skillData.level - 1];
            if (skillData.paramDict.ContainsKey("Improve") && skillData.paramDict["Improve"] == "Damage")
            {
                damage = caster.attribute.attack * damageRate02[skillData.level - 1];
            }
            else if (skillData.paramDict.ContainsKey("Improve") && skillData.paramDict["Improve"] == "Buff")
            {
                damage = caster.attribute.attack * damageRate03[skillData.level - 1];
            }
            Dictionary<CharacterComponent, float> damageDict = GetDamageDict01(targets, damage);

            foreach (var item in damageDict.Keys)
            {
                // Each character takes its share after protect links; a share above 0 may also
                // bring a burn.
                BattleSystem.Instance.DamageSettle(item, skillData, caster, damageDict[item], DamageType.Fire);
                if (damageDict[item] > 0)
                {
                    // Burn needs the "Burn" key and is dropped whenever Improve is "Damage", which
                    // trades it for the larger hit.
                    if (skillData.paramDict.ContainsKey("Burn") && (!skillData.paramDict.ContainsKey("Improve") || skillData.paramDict["Improve"] != "Damage"))
                    {
                        // "Buff" skips the roll: the burn always applies, using burnDamageRate02
                        // for burnRound + 1 rounds. Example: attack 100 at level 2 gives 50 per
                        // round for 4 rounds.
                        if (skillData.paramDict.ContainsKey("Improve") && skillData.paramDict["Improve"] == "Buff")
                        {
                            BuffBase buff = BuffBase.CreateBuff(BuffEnum.Buff02_Burn);
                            Dictionary<string, string> buffParamDict = new Dictionary<string, string>();
                            buffParamDict["damage"] = (caster.attribute.attack * burnDamageRate02[skillData.level - 1]).ToString();
                            buffParamDict["leftRound"] = (burnRound + 1).ToString();
                            // The buff records the caster, and its damage and round values are
                            // passed as strings.
                            buff.caster = caster;
                            buff.SetParam(buffParamDict);
                            item.AddBuff(buff);
                        }
                        else if (UnityEngine.Random.Range(0, 100) < burnAddRate[skillData.level - 1])
                        {
                            BuffBase buff = BuffBase.CreateBuff(BuffEnum.Buff02_Burn);
                            Dictionary<string, string> buffParamDict = new Dictionary<string, string>();
                            buffParamDict["damage"] = (caster.attribute.attack * burnDamageRate01[skillData.level - 1]).ToString();
                            buffParamDict["leftRound"] = burnRound.ToString();
                            buff.caster = caster;
                            buff.SetParam(buffParamDict);
                            item.AddBuff(buff);
                        }


                    }

                }
            }
        }

        public override string GetShortName()
        {
            return "红莲";
        }

        public override string GetSkillDataName(SkillData skillData)
        {
            // Appends the level's entry from numberTranDict01, so the level must be a key of that
            // table.
            return "红莲火" + AlchemySystem.numberTranDict01[skillData.level];
        }

        /// <summary>
        /// Builds the text from the same tables as SkillCalculate. Improve is consulted only when
        /// "Burn" is present; without "Burn" the base multiplier is shown.
        /// </summary>
        public override string GetDescription(SkillData skillData)
        {
            int level = skillData.level;
            if (skillData.paramDict.ContainsKey("Burn"))
            {
                if (skillData.paramDict.ContainsKey("Improve"))
                {
                    if (skillData.paramDict["Improve"] == "Damage")
                    {
                        return string.Format("对单体造成{0}倍火属伤害", damageRate02[level - 1]);
                    }
                    else if (skillData.paramDict["Improve"] == "Buff")
                    {
                        return string.Format("对单体造成{0}倍火属伤害,附加燃烧效果;燃烧效果持续{1}回合,每回合造成{2}倍火属性伤害", damageRate03[level - 1], burnRound + 1, burnDamageRate02[level - 1]);
                    }
                }
                // From level 3 the burn chance is 100%, so the percentage is left out of the text.
                if (level > 2)
                {
                    return string.Format("对单体造成{0}倍火属伤害,附带燃烧效果;燃烧效果持续{1}回合,每回合造成{2}倍火属性伤害", damageRate01[level - 1], burnRound, burnDamageRate01[level - 1]);
                }
                return string.Format("对单体造成{0}倍火属伤害,{1}%概率附带燃烧效果;燃烧效果持续{2}回合,每回合造成{3}倍火属性伤害", damageRate01[level - 1], burnAddRate[level - 1], burnRound, burnDamageRate01[level - 1]);
            }
            else
            {
                return string.Format("对单体造成{0}倍火属伤害", damageRate01[level - 1]);
            }
        }

        public override string GetEffectGradeName(SkillData skillData)
        {
            // A level of 0 or below marks an upgrade item rather than a skill level. "Burn" is
            // checked before "Improve", so an item carrying both shows as the burn upgrade.
            if (skillData.level <= 0)
            {
                if (skillData.paramDict.ContainsKey("Burn"))
                {
                    return "红莲火+燃烧";
                }
                else if (skillData.paramDict.ContainsKey("Improve"))
                {
                    if (skillData.paramDict["Improve"] == "Damage")
                    {
                        return "红莲火+爆炎";
                    }
                    else if (skillData.paramDict["Improve"] == "Buff")
                    {
                        return "红莲火+不灭";
                    }
                }
            }
            return name + "等级+1";
        }

        /// <summary>
        /// Levels above 0 show the common description. Upgrade items (level 0 or below) describe
        /// the effect they add, with "Burn" taking precedence over "Improve".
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
                if (skillData.paramDict.ContainsKey("Burn"))
                {
                    return string.Format("红莲火概率附带燃烧效果，持续{0}回合，每回合造成伤害", burnRound);
                }
                else if (skillData.paramDict.ContainsKey("Improve"))
                {
                    if (skillData.paramDict["Improve"] == "Damage")
                    {
                        return string.Format("舍弃燃烧效果，提高伤害倍率0.2-0.4，随技能等级增加\n与不灭效果冲突");
                    }
                    else if (skillData.paramDict["Improve"] == "Buff")
                    {
                        return string.Format("降低释放伤害，燃烧必中，提升燃烧伤害，增加燃烧回合\n与爆炎效果冲突");
                    }
                }
            }
            return commonDescription;
        }

        /// <summary>
        /// Uses the same branches as GetDescription but multiplies each rate by the given attack
        /// and truncates to int. For example, attack 100 at level 1 with "Burn" shows 100 damage, a
        /// 50% chance, 3 rounds and 20 per round.
        /// </summary>
        public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            string output;
            int level = skillData.level;
            float attack = attribute.attack;
            if (skillData.paramDict.ContainsKey("Burn"))
            {
                if (skillData.paramDict.ContainsKey("Improve"))
                {
                    if (skillData.paramDict["Improve"] == "Damage")
                    {
                        return string.Format("对单体造成{0}火属伤害", (int)(damageRate02[level - 1] * attack));
                    }
                    else if (skillData.paramDict["Improve"] == "Buff")
                    {
                        return string.Format("对单体造成{0}火属伤害,附加燃烧效果;燃烧效果持续{1}回合,每回合造成{2}火属性伤害", (int)(damageRate03[level - 1] * attack), burnRound + 1, (int)(burnDamageRate02[level - 1] * attack));
                    }
                }
                if (level > 2)
                {
                    output = string.Format("对单体造成{0}火属伤害,附带燃烧效果;燃烧效果持续{1}回合,每回合造成{2}火属性伤害", (int)(damageRate01[level - 1] * attack), burnRound, (int)(burnDamageRate01[level - 1] * attack));
                }
                else
                {
                    output = string.Format("对单体造成{0}火属伤害,{1}%概率附带燃烧效果;燃烧效果持续{2}回合,每回合造成{3}火属性伤害", (int)(damageRate01[level - 1] * attack), burnAddRate[level - 1], burnRound, (int)(burnDamageRate01[level - 1] * attack));
                }
            }
            else
            {
                output = string.Format("对单体造成{0}火属伤害", (int)(damageRate01[level - 1] * attack));
            }
            return output;
        }
        public override Color GetIconColor()
        {
            // Uses the fire entry of the shared element color table.
            return ColorDict01[Item.ElementEnum.Fire];
        }

        public override void AddParam(SkillData skillData, SkillData inputSkillData)
        {
            // Improve values are words, and the base merge only replaces values that both parse as
            // numbers, so it could never change them. An upgrade item (level below 1) that carries
            // Improve therefore overwrites it here, which lets "Damage" and "Buff" replace each
            // other. The base call then copies any keys not yet present.
            if (inputSkillData.level < 1 && inputSkillData.paramDict.ContainsKey("Improve"))
            {
                skillData.paramDict["Improve"] = inputSkillData.paramDict["Improve"];
            }

            base.AddParam(skillData, inputSkillData);
            return;
        }

        public override CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            // Walks the enemy group in order and returns the first enemy whose fire resistance is
            // -30 or less, or strictly lower than each of its four other resistances. It returns
            // null if none qualifies, which makes HasSuitableTarget false and sends AISelectTarget
            // to a weighted random choice.
            foreach (var target in releaser.battleData.GetEnemyGroup(releaser))
            {
                if (target.attribute.fireResistance <= -30)
                {
                    return target;
                }
                else
                {
                    // Ties fail: fire 10 with primary also 10 is not chosen.
                    if (target.attribute.fireResistance < target.attribute.primaryResistance && target.attribute.fireResistance < target.attribute.airResistance && target.attribute.fireResistance < target.attribute.waterResistance && target.attribute.fireResistance < target.attribute.thunderResistance)
                    {
                        return target;
                    }
                }
            }
            return null;
        }

        public override bool IsSuitableTarget(SkillData skillData, CharacterComponent releaser, CharacterComponent enermy)
        {
            // Applies the same test as GetSuitableTarget to one given enemy.
            if (enermy.attribute.fireResistance <= -30)
            {
                return true;
            }
            else
            {
                if (enermy.attribute.fireResistance < enermy.attribute.primaryResistance && enermy.attribute.fireResistance < enermy.attribute.airResistance && enermy.attribute.fireResistance < enermy.attribute.waterResistance && enermy.attribute.fireResistance < enermy.attribute.thunderResistance)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Base class for skills. It holds each skill's fixed fields, a registry mapping skill keys to one
 * shared instance each, and virtual hooks with neutral defaults for subclasses to override.
 * Per-use state such as level and upgrade parameters lives in the SkillData that most hooks
 * receive, so the shared instances keep only tables and constants. The hooks cover target tests,
 * effect application, text and AI choice. The static helpers test target positions, split damage
 * through protect links and pick an adventurer's best equipped SkillData.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Alchemy
{
    public class SkillBase
    {
        public enum TargetTypeEnum
        {
            SingleEnemy,
            SinglePartner,
            MultiEnemy,
            MultiPartner,
        };
        public SkillEnum key;
        public string name;
        public string commonDescription;
        public TargetTypeEnum targetType;

        public int[] targetParams;
        public string actionStateKey;

        public bool passiveSkill = false;


        /// <summary>
        /// Icon colors for four elements; a lookup for an element not listed throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<Item.ElementEnum, Color> ColorDict01 = new Dictionary<Item.ElementEnum, Color>()
        {
            { Item.ElementEnum.Fire,new Color32(221, 164, 164, 255)},
            { Item.ElementEnum.Water,new Color32(164, 214, 221, 255)},
            { Item.ElementEnum.Air,new Color32(169, 221, 164, 255)},
            { Item.ElementEnum.Thunder,new Color32(221, 219, 164, 255)}
        };

        /// <summary>
        /// Each key maps to a single instance built at type initialization, so every lookup of a
        /// skill returns the same object, and its instance fields must not hold per-character
        /// state.
        /// </summary>
        public static Dictionary<SkillEnum, SkillBase> skillDict = new Dictionary<SkillEnum, SkillBase>()
        {
            {SkillEnum.Skill01_NormalAttack,new Skill01()},
            {SkillEnum.Skill02_DoubleAttack,new Skill02()},
            {SkillEnum.Skill03_RedLotus,new Skill03()},
            {SkillEnum.Skill04_ConeOfCold,new Skill04()},
            {SkillEnum.Skill05_Cumulonimbus,new Skill05()},
            {SkillEnum.Skill06_FlashLighting,new Skill06()},
            {SkillEnum.Skill07_GuardOne,new Skill07()},
            {SkillEnum.Skill08_SpringMud,new Skill08()},
            {SkillEnum.Skill09_Acupuncture,new Skill09()},
            {SkillEnum.Skill10_FireFly,new Skill10()},
            {SkillEnum.Skill11_ArmourDissolve,new Skill11()},
            {SkillEnum.Skill12_RunningThunder,new Skill12()},
            {SkillEnum.Skill13_WaterHeal,new Skill13()},
            {SkillEnum.Skill14_SweepMillions,new Skill14()},
            {SkillEnum.Skill15_SheildGenerate,new Skill15()},
            {SkillEnum.Skill16_Ripple,new Skill16()},
        };


        /// <summary>
        /// The default applies no effect; subclasses override it to act on the resolved targets.
        /// </summary>
        public virtual void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {

        }

        public virtual bool IsSkillTarget(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            return true;
        }

        public virtual List<Vector2Int> GetAOEPosList(SkillData skillData, CharacterComponent releaser, Vector2Int selectPos)
        {
            return null;
        }


        public virtual void BattleEndCallback(SkillData skillData, Adventurer adventurer)
        {

        }

        public virtual void BattleStartCallback(SkillData skillData, CharacterComponent releaser)
        {

        }

        public virtual void AddParam(SkillData skillData, SkillData inputSkillData)
        {
            // Merges an upgrade into skillData. Streams are appended unless already present, so
            // repeats add nothing.
            for (int i = 0; i < inputSkillData.paramStreams.Count; i++)
            {
                if (!skillData.paramStreams.Contains(inputSkillData.paramStreams[i]))
                {
                    skillData.paramStreams.Add(inputSkillData.paramStreams[i]);
                }
            }

            // A key new to skillData is copied. An existing key is replaced only if both values
            // parse as floats and the new one is larger: "2" then "3" gives "3", "3" then "2"
            // keeps "3", and word values such as "Damage" never change.
            foreach (string tempKey in inputSkillData.paramDict.Keys)
            {
                if (!skillData.paramDict.ContainsKey(tempKey))
                {
                    skillData.paramDict[tempKey] = inputSkillData.paramDict[tempKey];
                }
                else
                {
                    if (float.TryParse(skillData.paramDict[tempKey], out float dictValueA) && float.TryParse(inputSkillData.paramDict[tempKey], out float inputDictValueA) && dictValueA < inputDictValueA)
                    {
                        skillData.paramDict[tempKey] = inputSkillData.paramDict[tempKey];
                    }
                }
            }
            return;
        }

        public virtual float GetSupplyExpend(SkillData skillData)
        {
            return 0;
        }

        public virtual string GetIconNumberWord(SkillData skillData)
        {
            return null;
        }

        public virtual void ResetExplorationState(SkillData skillData, Adventurer adventurer)
        {

        }

        public virtual bool IsReleasableThisRound(SkillData skillData, CharacterComponent releaser)
        {
            return true;
        }

        public virtual void OnRoundStart(SkillData skillData, CharacterComponent releaser, ref bool waitInRoundStart)
        {

        }

        public virtual void OnRoundEnd(SkillData skillData, CharacterComponent releaser)
        {

        }

        public virtual bool HasSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            // Subclasses override only GetSuitableTarget; a non-null result means a suitable
            // target exists.
            if (GetSuitableTarget(skillData, releaser) != null)
            {
                return true;
            }
            return false;
        }

        public virtual CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            return null;
        }

        public virtual bool IsSuitableTarget(SkillData skillData, CharacterComponent releaser, CharacterComponent target)
        {
            return false;
        }

        public virtual string GetShortName()
        {
            return "未知";
        }

        public virtual Color GetIconColor()
        {
            return new Color32(177, 177, 177, 255);
        }

        public virtual string GetSkillDataName(SkillData skillData)
        {
            //skillData.level决定了技能的后缀
            return name + AlchemySystem.numberTranDict02[skillData.level];
        }

        public virtual SkillData GetBetterSkillData(SkillData dataA, SkillData dataB)
        {
            // Null inputs short-circuit: the non-null one wins, or null is returned if both are
            // null.
            if (dataA == null && dataB != null)
            {
                return dataB;
            }
            if (dataA != null && dataB == null)
            {
                return dataA;
            }
            if (dataA == null && dataB == null)
            {
                return null;
            }

            // When both carry leftTime, one at 0 loses to one above 0. Otherwise the higher level
            // wins and ties go to dataB. For example, A at level 3 with leftTime 0 against B at
            // level 1 with leftTime 2 returns B. leftTime must parse as an int.
            if (dataA.paramDict.ContainsKey("leftTime") && dataB.paramDict.ContainsKey("leftTime"))
            {
                if (int.Parse(dataA.paramDict["leftTime"]) == 0 && int.Parse(dataB.paramDict["leftTime"]) > 0)
                {
                    return dataB;
                }
                if (int.Parse(dataB.paramDict["leftTime"]) == 0 && int.Parse(dataA.paramDict["leftTime"]) > 0)
                {
                    return dataA;
                }
            }
            if (dataA.level > dataB.level)
            {
                return dataA;
            }
            return dataB;
        }

        public virtual string GetDescription(SkillData skillData)
        {
            // Looks up skillDict by the data's own key rather than by this instance, so it returns
            // the registered skill's common description.
            return skillDict[skillData.skillKey].commonDescription;
        }

        public virtual string GetEffectGradeName(SkillData skillData)
        {
            return skillDict[skillData.skillKey].name;
        }

        public virtual string GetEffectGradeDescription(SkillData skillData)
        {
            // Defaults to the text of GetDescription, so overriding that method also changes this
            // one.
            return GetDescription(skillData);
        }

        public virtual string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            return commonDescription;
        }

        public virtual Vector2Int AISelectTarget(SkillData skillData, CharacterComponent releaser)
        {
            // A suitable target, when a subclass defines one, is taken directly; otherwise a
            // weighted random pick follows.
            var target = GetSuitableTarget(skillData, releaser);
            if (target != null)
            {
                return target.GetSelfLogicPos();
            }
            else
            {
                Vector2Int output = Vector2Int.zero;
                Dictionary<Vector2Int, int> weightDict = new Dictionary<Vector2Int, int>();
                int totalWeight = 0;

                // Enemy-targeting types draw from the enemy group and partner types from the
                // partner group. A character found in any past skill record's targets weighs 30,
                // any other 100. With three enemies of which one was targeted, the total is 230,
                // and each fresh enemy has 100/230, about 43%.
                if (targetType == TargetTypeEnum.SingleEnemy || targetType == TargetTypeEnum.MultiEnemy)
                {
                    foreach (var item in releaser.battleData.GetEnemyGroup(releaser))
                    {
                        if (HasCharacterEverBeenTargeted(releaser.SkillRecord, item))
                        {
                            weightDict[item.GetSelfLogicPos()] = 30;
                            totalWeight += 30;
                        }
                        //没有被锁定过
                        else
                        {
                            weightDict[item.GetSelfLogicPos()] = 100;
                            totalWeight += 100;
                        }
                    }
                    output = RandomSys.GetRandomResult(weightDict, totalWeight);
                }
                else
                {
                    foreach (var item in releaser.battleData.GetPartnerGroup(releaser))
                    {
                        if (HasCharacterEverBeenTargeted(releaser.SkillRecord, item))
                        {
                            weightDict[item.GetSelfLogicPos()] = 30;
                            totalWeight += 30;
                        }
                        //没有被锁定过
                        else
                        {
                            weightDict[item.GetSelfLogicPos()] = 100;
                            totalWeight += 100;
                        }
                    }

                    output = RandomSys.GetRandomResult(weightDict, totalWeight);
                }
                return output;
            }

        }

        private bool HasCharacterEverBeenTargeted(List<CharacterComponent.SkillRecordElement> skillRecord, CharacterComponent character)
        {
            // True if the character appears in the targets of any record in the list; an empty
            // list gives false.
            foreach (var record in skillRecord)
            {
                if (record.targets.Contains(character))
                {
                    return true;
                }
            }
            return false;
        }

        public static Dictionary<CharacterComponent, float> GetDamageDict01(List<CharacterComponent> targets, float damage)
        {
            Dictionary<CharacterComponent, float> result = new Dictionary<CharacterComponent, float>();
            for (int i = 0; i < targets.Count; i++)
            {
                // A target with a protect link passes the damage to that link's AddDamage, which
                // writes into result, so the keys can differ from targets. Other targets get the
                // full amount, and a target listed twice is simply overwritten with the same
                // value.
                if (BattleSystem.Instance.protectLinks.ContainsKey(targets[i]))
                {
                    BattleSystem.Instance.protectLinks[targets[i]].AddDamage(result, damage);
                    continue;
                }
                result[targets[i]] = damage;
            }
            return result;
        }

        public static bool IsSkillTarget01(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            // Reads the map entry at targetPos and is true only for an occupied tile whose
            // character is in another group. IsSkillTarget02 is the same test for the releaser's
            // own group.
            var target = releaser.battleData.mapCharaterDict[targetPos];
            if (target != null && releaser.group != target.group)
            {
                return true;
            }
            return false;
        }

        public static bool IsSkillTarget02(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            var target = releaser.battleData.mapCharaterDict[targetPos];
            if (target != null && releaser.group == target.group)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 群体技能范围
        /// </summary>
        public static bool IsSkillTarget03(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            // && binds before ||, so this is true for a group-0 releaser when y is above 3, and
            // for any other group when y is 3 or less; group 0 at y=4 is true, at y=3 false.
            if (releaser.group == 0 && targetPos.y > 3 || releaser.group != 0 && targetPos.y <= 3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 群体技能范围 反向
        /// </summary>
        public static bool IsSkillTarget04(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            // Mirrors IsSkillTarget03 keyed on group 1: group 1 gets y above 3, every other group
            // y of 3 or less.
            if (releaser.group == 1 && targetPos.y > 3 || releaser.group != 1 && targetPos.y <= 3)
            {
                return true;
            }
            return false;
        }

        public static bool IsSkillTarget05(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            // Only the releaser's own tile counts.
            if (releaser.GetSelfLogicPos() == targetPos)
            {
                return true;
            }
            return false;
        }

        public static SkillData GetBestSkillData(SkillEnum skillEnum, Adventurer adventurer)
        {
            SkillData result = null;
            // Scans every non-null equip slot and folds each matching SkillData through
            // GetBetterSkillData of the registered skill, so the winner follows that skill's
            // comparison. The result is null when nothing matches.
            for (int i = 0; i < adventurer.equipList.Count; i++)
            {
                if (adventurer.equipList[i] != null)
                {
                    foreach (var skillData in adventurer.equipList[i].skillDatas)
                    {
                        if (skillData.skillKey == skillEnum)
                        {
                            result = skillDict[skillEnum].GetBetterSkillData(result, skillData);
                        }
                    }
                }
            }

            return result;
        }
    }
}

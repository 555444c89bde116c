/*
 * A limited-use skill aimed at a single enemy. It applies an ArmourDissolve buff (Buff06) that
 * carries a level-based cap on primary resistance reduction and a reduction to the other
 * resistances. Remaining uses follow the same paramDict pattern as Skill10: "maxTime" is the
 * capacity and "leftTime" is the remainder. Each cast lowers leftTime, and release requires it to
 * be above 0. Level and leftTime are pulled from the adventurer's best SkillData at battle start,
 * and leftTime is pushed back at battle end. The AI target is the first enemy with high primary
 * resistance that does not already carry the debuff.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace Alchemy
{
    public class Skill11 : SkillBase
    {
        private int leftRound = 4;//持续几回合
        /// <summary>
        /// Indexed by level-1, together with otherResistanceReduce. Level 1 gives 30 and 0, level 2
        /// gives 40 and 5, and level 3 gives 50 and 10.
        /// </summary>
        private float[] maxPrimaryResistanceReduce = new float[] { 30f, 40, 50 };//最大物理抗降低
        private float[] otherResistanceReduce = new float[] { 0, 5, 10 };//其他抗降低
        public Skill11()
        {
            key = SkillEnum.Skill11_ArmourDissolve;
            name = "解甲术";
            commonDescription = "消耗品,降低敌方的抗性";
            targetType = TargetTypeEnum.SingleEnemy;
            actionStateKey = "SkillRelease01";
        }
        public override string GetShortName()
        {
            return "解甲";
        }
        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Fire];
        }
        public override bool IsSkillTarget(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget01(skillData, releaser, targetPos);
        }
        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            // The same buff object is added to every target in the list.
            Buff06 buff06 = (Buff06)BuffBase.CreateBuff(BuffEnum.Buff06_ArmourDissolve);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["leftRound"] = leftRound.ToString();
            // The reductions reach Buff06 as strings; applying them is left to the buff.
            param["maxPrimaryResistanceReduce"] = maxPrimaryResistanceReduce[skillData.level - 1].ToString();
            param["otherResistanceReduce"] = otherResistanceReduce[skillData.level - 1].ToString();
            buff06.SetParam(param);
            foreach (CharacterComponent target in targets)
            {
                target.AddBuff(buff06);
            }
            // Spends one use. leftTime must already be present in paramDict.
            int leftTime = int.Parse(skillData.paramDict["leftTime"]);
            leftTime--;
            skillData.paramDict["leftTime"] = leftTime.ToString();
        }
        public override bool IsReleasableThisRound(SkillData skillData, CharacterComponent releaser)
        {
            // Releasability depends only on remaining uses.
            int leftTime = int.Parse(skillData.paramDict["leftTime"]);
            return leftTime > 0;
        }
        public override void BattleEndCallback(SkillData skillData, Adventurer adventurer)
        {
            // Writes the remaining uses back to the adventurer's best SkillData for this key.
            SkillData bestSkillData = GetBestSkillData(this.key, adventurer);
            bestSkillData.paramDict["leftTime"] = skillData.paramDict["leftTime"];
        }
        public override void BattleStartCallback(SkillData skillData, CharacterComponent releaser)
        {
            // Characters without a rootTeamMember keep their own level and leftTime.
            if (releaser.rootTeamMember != null)
            {
                SkillData bestSkillData = GetBestSkillData(this.key, releaser.rootTeamMember);
                skillData.level = bestSkillData.level;      //等级数据住其绘制，应实时更新
                skillData.paramDict["leftTime"] = bestSkillData.paramDict["leftTime"];   //剩余使用次数数据铸在adventurer上
            }
        }
        public override string GetDescription(SkillData skillData)
        {
            // An extra-uses entry (level 0 or below) has no reduction level to describe.
            if (skillData.level <= 0)
            {
                return GetEffectGradeDescription(skillData);
            }
            if (!skillData.paramDict.ContainsKey("leftTime"))
            {
                // Fills leftTime from maxTime the first time it is missing, which mutates
                // skillData as a side effect.
                skillData.paramDict["leftTime"] = skillData.paramDict["maxTime"];
            }
            // Level 1 leaves out the other-resistance text because its value is 0. Placeholder {3}
            // takes the fourth argument, otherResistanceReduce.
            if(skillData.level > 1)
            {
                return string.Format("消耗一次使用次数，降低敌方物抗至多{0},同时降低其他抗性{3},持续{1}回合。\n剩余次数 {2}", maxPrimaryResistanceReduce[skillData.level - 1], leftRound, int.Parse(skillData.paramDict["leftTime"]),otherResistanceReduce[skillData.level - 1]);
            }
            return string.Format("消耗一次使用次数，降低敌方物抗至多{0},持续{1}回合。\n剩余次数 {2}", maxPrimaryResistanceReduce[skillData.level - 1], leftRound, int.Parse(skillData.paramDict["leftTime"]));
        }

        public override string GetEffectGradeName(SkillData skillData)
        {
            // An upgrade entry (level above 0) takes precedence; a level-0 entry with maxTime is
            // named as extra uses.
            if (skillData.level > 0)
            {
                return name + "等级+1";
            }
            else if (skillData.paramDict.ContainsKey("maxTime"))
            {
                int num = int.Parse(skillData.paramDict["maxTime"]);
                return string.Format("符箓次数+{0}", num);
            }
            return name;
        }
        public override string GetEffectGradeDescription(SkillData skillData)
        {
            if (skillData.level > 0)
            {
                if (skillData.level > 1)
                {
                    return string.Format("消耗一次使用次数，降低敌方物抗至多{0},同时降低其他抗性{2},持续{1}回合。", maxPrimaryResistanceReduce[skillData.level - 1], leftRound, otherResistanceReduce[skillData.level - 1]);
                }
                else
                {
                    return string.Format("消耗一次使用次数，降低敌方物抗至多{0},持续{1}回合。", maxPrimaryResistanceReduce[skillData.level - 1], leftRound);
                }

            }
            else if (skillData.paramDict.ContainsKey("maxTime"))
            {
                int num = int.Parse(skillData.paramDict["maxTime"]);
                return string.Format("解甲符使用次数增加{0}", num);
            }
            return commonDescription;
        }

        public override void AddParam(SkillData skillData, SkillData inputSkillData)
        {
            // Merges extra uses. Example: stored maxTime 2 plus input 1 gives 3, and leftTime is
            // reset to that full 3.
            if (inputSkillData.level < 1 && inputSkillData.paramDict.ContainsKey("maxTime"))
            {
                if (skillData.paramDict.ContainsKey("maxTime"))
                {
                    float num = float.Parse(skillData.paramDict["maxTime"]);
                    num += float.Parse(inputSkillData.paramDict["maxTime"]);
                    skillData.paramDict["maxTime"] = num.ToString();
                }
                else
                {
                    skillData.paramDict["maxTime"] = inputSkillData.paramDict["maxTime"];
                }
                skillData.paramDict["leftTime"] = skillData.paramDict["maxTime"];
            }
            else
            {
                base.AddParam(skillData, inputSkillData);
            }
        }
        public override string GetIconNumberWord(SkillData skillData)
        {
            // The icon number is the raw remaining-uses string.
            return skillData.paramDict["leftTime"];
        }
        public override void ResetExplorationState(SkillData skillData, Adventurer adventurer)
        {
            // Each exploration reset restores all uses.
            skillData.paramDict["leftTime"] = skillData.paramDict["maxTime"];

        }
        public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            // The reductions do not scale with attributes, so attribute is ignored and the plain
            // description is reused, including its leftTime fill.
            return this.GetDescription(skillData);
        }
        public override CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            // Scans enemies in GetEnemyGroup order and returns the first one whose
            // primaryResistance is above 30 and that has no ArmourDissolve buff; returns null if
            // none qualifies. Example: enemies at 20 and 45 with no debuff give the one at 45.
            foreach (CharacterComponent enemyCharacter in releaser.battleData.GetEnemyGroup(releaser))
            {
                if (enemyCharacter.attribute.primaryResistance > 30)
                {
                    bool hasArmourDissolve = false;
                    foreach (BuffBase buff in enemyCharacter.buffList) 
                    {
                        if(buff.key == BuffEnum.Buff06_ArmourDissolve)
                        {
                            hasArmourDissolve = true;
                        }
                    }
                    if (!hasArmourDissolve)
                    {
                        return enemyCharacter;
                    }
                }
            }
            return null;
        }
    }
}

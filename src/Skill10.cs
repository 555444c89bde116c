/*
 * A limited-use skill cast on a single partner. It gives the partner a FireFly buff (Buff05) that
 * adds damage equal to a level-based multiple of the caster's attack. Uses are counted as strings
 * in paramDict: "maxTime" is the capacity and "leftTime" is what remains. Each cast lowers
 * leftTime, and the skill can be released only while leftTime is above 0. At battle start the
 * level and leftTime are copied from the adventurer's best SkillData for this key, and at battle
 * end leftTime is written back. A "damageTrans" key switches the text to physical damage and
 * passes a true flag to the buff.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace Alchemy
{
    public class Skill10 : SkillBase
    {
        private int leftRound = 3;//持续几回合
        /// <summary>
        /// Indexed by level-1, so levels 1 to 4 give 0.5, 1, 1.5 and 2 times the caster's attack.
        /// </summary>
        private float[] damageParam01 = new float[] { 0.5f, 1, 1.5f, 2 };//额外火伤加成，倍率
        public Skill10()
        {
            key = SkillEnum.Skill10_FireFly;
            name = "火萤术";
            commonDescription = "消耗品,让自己的攻击附带火焰伤害";
            targetType = TargetTypeEnum.SinglePartner;
            actionStateKey = "SkillRelease01";
        }
        public override string GetShortName()
        {
            return "火萤";
        }
        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Fire];
        }
        public override bool IsSkillTarget(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget05(skillData, releaser, targetPos);
        }
        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            // A single buff instance is created, and that same object is added to every target.
            Buff05 buff05 = (Buff05)BuffBase.CreateBuff(BuffEnum.Buff05_FireFly);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["leftRound"] = leftRound.ToString();
            // Example: level 3 with attack 40 gives 1.5 * 40 = 60. It is stored as a string like
            // the other buff params.
            float damage = damageParam01[skillData.level - 1] * caster.attribute.attack;
            param["firDamage"] = damage.ToString();
            // Only whether the key exists matters, not its value; the buff receives bool.ToString
            // text.
            if (skillData.paramDict.ContainsKey("damageTrans"))
            {
                param["damageTrans"] = true.ToString();
            }
            else
            {
                param["damageTrans"] = false.ToString();
            }
            buff05.SetParam(param);
            foreach(CharacterComponent target in targets)
            {
                target.AddBuff(buff05);
            }
            // Each cast spends one use. leftTime must already exist here, since int.Parse reads it
            // directly. BattleStartCallback, AddParam, ResetExplorationState and the description
            // getters are what fill it.
            int leftTime = int.Parse(skillData.paramDict["leftTime"]);
            leftTime--;
            skillData.paramDict["leftTime"] = leftTime.ToString();
        }
        public override bool IsReleasableThisRound( SkillData skillData, CharacterComponent releaser)
        {
            // Remaining uses are the only thing checked; the releaser is not looked at.
            int leftTime = int.Parse(skillData.paramDict["leftTime"]);
            return leftTime > 0;
        }
        public override string GetDescription(SkillData skillData)
        {
            // An extra-uses entry (level 0 or below) has no damage level to describe.
            if (skillData.level <= 0)
            {
                return GetEffectGradeDescription(skillData);
            }
            // Fills leftTime from maxTime the first time it is missing, so this getter also
            // changes skillData.
            if (!skillData.paramDict.ContainsKey("leftTime"))
            {
                skillData.paramDict["leftTime"] = skillData.paramDict["maxTime"];
            }
            string desc = string.Format("消耗一次使用次数，为自己的攻击附加{0}倍火焰伤害，持续{1}回合。\n剩余次数 {2}", damageParam01[skillData.level - 1], leftRound, int.Parse(skillData.paramDict["leftTime"]));
            // With damageTrans the same multiplier is shown, but labelled physical; the fire text
            // built above is replaced.
            if (skillData.paramDict.ContainsKey("damageTrans"))
            {
                desc = string.Format("消耗一次使用次数，为自己的攻击附加{0}倍物理伤害，持续{1}回合。\n剩余次数 {2}", damageParam01[skillData.level - 1], leftRound, int.Parse(skillData.paramDict["leftTime"]));
            }
            return desc;
        }
        public override void BattleEndCallback(SkillData skillData, Adventurer adventurer)
        {
            // Copies the battle copy's remaining uses onto the adventurer's best SkillData, so
            // uses spent in battle carry over afterwards.
            SkillData bestSkillData=GetBestSkillData(this.key, adventurer);
            bestSkillData.paramDict["leftTime"] = skillData.paramDict["leftTime"];
        }

        public override void BattleStartCallback(SkillData skillData, CharacterComponent releaser)
        {
            // Only characters linked to a team member sync. Others keep whatever level and
            // leftTime their SkillData already has.
            if (releaser.rootTeamMember != null)
            {
                SkillData bestSkillData = GetBestSkillData(this.key, releaser.rootTeamMember);
                skillData.level = bestSkillData.level;      //等级数据住其绘制，应实时更新
                skillData.paramDict["leftTime"] = bestSkillData.paramDict["leftTime"];   //剩余使用次数数据铸在adventurer上
            }
        }
        public override string GetEffectGradeName(SkillData skillData)
        {
            // Checked in order: level above 0, then maxTime, then damageTrans. A level-0 entry
            // that has both maxTime and damageTrans is named after maxTime.
            if (skillData.level > 0)
            {
                return name + "等级+1";
            }
            else if (skillData.paramDict.ContainsKey("maxTime"))
            {
                int num = int.Parse(skillData.paramDict["maxTime"]);
                return string.Format("符箓次数+{0}", num);
            }
            else if (skillData.paramDict.ContainsKey("damageTrans"))
            {
                return "火萤术+淬炼";
            }
            return name;
        }
        public override string GetEffectGradeDescription(SkillData skillData)
        {
            if (skillData.level > 0)
            {
                return string.Format("消耗一次使用次数，为自己的攻击附加{0}倍火焰伤害，持续{1}回合。", damageParam01[skillData.level - 1], leftRound);
            }
            else if (skillData.paramDict.ContainsKey("maxTime"))
            {
                int num = int.Parse(skillData.paramDict["maxTime"]);
                return string.Format("火萤符使用次数增加{0}", num);
            }
            else if (skillData.paramDict.ContainsKey("damageTrans"))
            {
                return "附加的火焰伤害转化为物理伤害";
            }
            return commonDescription;
        }

        public override void AddParam(SkillData skillData, SkillData inputSkillData)
        {
            // Only an input at level 0 or below that carries maxTime is merged here; everything
            // else goes to the base. Example: stored maxTime 3 plus input 2 becomes 5, and
            // leftTime is refilled to 5, so gaining extra uses also restores spent ones.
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
            // The icon shows the remaining uses exactly as the stored string.
            return skillData.paramDict["leftTime"];
        }
        public override void ResetExplorationState(SkillData skillData, Adventurer adventurer)
        {
            // Starting a new exploration refills every use from maxTime.
            skillData.paramDict["leftTime"] = skillData.paramDict["maxTime"];

        }
        public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            if (!skillData.paramDict.ContainsKey("leftTime"))
            {
                skillData.paramDict["leftTime"] = skillData.paramDict["maxTime"];
            }
            // Shows the concrete added damage truncated to an int. Example: level 1 with attack 45
            // gives (int)(0.5 * 45) = 22.
            string desc = string.Format("消耗一次使用次数，为自己的攻击附加{0}火焰伤害，持续{1}回合。\n剩余次数 {2}", (int)(damageParam01[skillData.level - 1] * attribute.attack), leftRound, int.Parse(skillData.paramDict["leftTime"]));
            if (skillData.paramDict.ContainsKey("damageTrans"))
            {
                desc = string.Format("消耗一次使用次数，为自己的攻击附加{0}物理伤害，持续{1}回合。\n剩余次数 {2}", (int)(damageParam01[skillData.level - 1] * attribute.attack), leftRound, int.Parse(skillData.paramDict["leftTime"]));
            }
            return desc;
        }
        public override CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            // Suggests the releaser only when it has no FireFly buff yet. If one is already
            // present, it returns null.
            foreach (BuffBase buff in releaser.buffList)
            {
                if(buff.key == BuffEnum.Buff05_FireFly)
                {
                    return null;
                }
            }
            return releaser;
        }
        public override Vector2Int AISelectTarget(SkillData skillData, CharacterComponent releaser)
        {
            return releaser.GetSelfLogicPos();//默认选择自己
        }
    }
}

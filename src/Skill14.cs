/*
 * A physical single-target attack whose damage follows a three-hit cycle kept in paramDict
 * "AttackTime". The level multiplier and the hit-number multiplier are both applied to attack. The
 * third hit of each cycle puts a short weakness debuff (Buff07) on the caster. If the first target
 * or the caster dies, the release action is marked to end at once, and the caster is also
 * weakened.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace Alchemy
{
    public class Skill14:SkillBase
    {
        /// <summary>
        /// Level multiplier, indexed by level-1.
        /// </summary>
        private float[] damageRate = new float[] { 1f, 1.2f, 1.5f };
        /// <summary>
        /// Hit multiplier, indexed by hit number minus 1 (hits 1 to 3).
        /// </summary>
        private float[] damagePerformRate = new float[] { 0.9f, 0.9f, 1.2f };
        private int weakLeftRound = 1;
        private float resistanceReduce = 60;

        public Skill14() {
            key = SkillEnum.Skill14_SweepMillions;
            name = "千击";
            commonDescription = "以力破万法";
            targetType = TargetTypeEnum.SingleEnemy;
            actionStateKey = "SkillRelease02";
        }

        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            float damage = caster.attribute.attack * damageRate[skillData.level - 1];
            int attackNum = 0;
            //攻击次数在1到3之间循环，第三次时附加虚弱
            if (skillData.paramDict.ContainsKey("AttackTime"))
            {
                attackNum= int.Parse(skillData.paramDict["AttackTime"]);
                attackNum++;
                if (attackNum > 3)
                {
                    attackNum = 1;
                }else if (attackNum == 3)
                {
                    AddWeakBuff(caster); 
                }
                skillData.paramDict["AttackTime"] = attackNum.ToString();
            }
            else
            {
                attackNum = 1;
                skillData.paramDict["AttackTime"] = attackNum.ToString();
            }
            damage*= damagePerformRate[attackNum-1];
            Dictionary<CharacterComponent, float> param = GetDamageDict01(targets, damage);
            foreach (CharacterComponent target in param.Keys)
            { //计算目标承受伤害
                BattleSystem.Instance.DamageSettle(target, skillData, caster, param[target], DamageType.Primary);
            }
            // Only the first target is checked. When the caster also hits 3 in the same cast, this
            // adds a second weakness buff on top of the one from the counter.
            if (targets[0].isDead || caster.isDead)
            {
                EndReleaseSkill(caster);
                AddWeakBuff(caster);
            }

        }
        public override string GetSkillDataName(SkillData skillData)
        {
            return name;
        }

        public override bool IsSkillTarget(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget01(skillData, releaser, targetPos);
        }

        private void AddWeakBuff(CharacterComponent caster)
        {
            // Weakness lasts weakLeftRound (1) round and carries resistanceReduce 60, both passed
            // as string params.
            Buff07 buff07 = (Buff07)BuffBase.CreateBuff(BuffEnum.Buff07_SweepMillionsWeak);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["leftRound"] = weakLeftRound.ToString();
            param["resistanceReduce"] = resistanceReduce.ToString();
            buff07.SetParam(param);
            caster.AddBuff(buff07);
        }
        /// <summary>
        /// 将技能标记为立即释放完成
        /// </summary>
        private void EndReleaseSkill(CharacterComponent caster)
        {
            ActionStateComponent actionStateComponent = (ActionStateComponent)caster.GetEntity().GetIComponent(ComponentEnum.ActionStateComponent);
            // The flags are stored under this skill's own actionStateKey, SkillRelease02.
            Dictionary<string, List<float>> diyData = actionStateComponent.GetDiyDatas(this.actionStateKey);
            diyData["EndActionStateImmediately"] = new List<float>();//释放动作立即结束的标记
            actionStateComponent.AddActionKey("MoveBackAndActionEnd");//下次做移动事件并结束行动的标志
        }
        public override string GetShortName()
        {
            return "千击";
        }
        public override Color GetIconColor()
        {
            return new Color32(67, 67, 67, 255);
        }
    }
}

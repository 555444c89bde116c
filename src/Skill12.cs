/*
 * A thunder skill that damages a block of enemy cells. The hit area is the target cell, its left
 * and right neighbours, and the three matching cells one row over. The direction of that extra row
 * depends on the releaser's group. GetAOEPosList keeps only positions present in the battle map,
 * and SkillCalculate settles damage scaled by level on each target it is given.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
namespace Alchemy
{
    public class Skill12:SkillBase
    {
        private float[] damageRate = new float[] { 0.8f, 1f, 1.2f };
        /// <summary>
        /// Used when the releaser is in group 0: the target row plus the row at +y.
        /// </summary>
        private List<Vector2Int> deltTargetPos01 = new List<Vector2Int>()//作用范围
        {
            new Vector2Int(0,0),
            new Vector2Int(1,0),
            new Vector2Int(-1,0),
            new Vector2Int(0,1),
            new Vector2Int(1,1),
            new Vector2Int(-1,1),
        };
        /// <summary>
        /// Used for any other group: the target row plus the row at -y.
        /// </summary>
        private List<Vector2Int> deltTargetPos02 = new List<Vector2Int>()
        {
            new Vector2Int(0,0),
            new Vector2Int(1,0),
            new Vector2Int(-1,0),
            new Vector2Int(0,-1),
            new Vector2Int(1,-1),
            new Vector2Int(-1,-1),
        };
        public Skill12() {
            key = SkillEnum.Skill12_RunningThunder;
            name = "奔雷咒";
            commonDescription = "对敌方身旁及身后共六格内目标造成伤害";
            targetType = TargetTypeEnum.MultiEnemy;
            actionStateKey = "SkillRelease01";
        }


        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            // Example: attack 50 at level 2 gives 50 * 1 = 50, which GetDamageDict01 then turns
            // into per-target amounts.
            float damage = caster.attribute.attack * damageRate[skillData.level - 1];
            Dictionary<CharacterComponent, float> param = GetDamageDict01(targets, damage);
            foreach (CharacterComponent target in param.Keys)
            { //计算目标承受伤害
                // Each target is settled one by one as thunder damage, with the amount the
                // dictionary gives for it.
                BattleSystem.Instance.DamageSettle(target, skillData, caster, param[target], DamageType.Thunder);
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

        public override List<Vector2Int> GetAOEPosList(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            List<Vector2Int> posList = new List<Vector2Int>();
            //释放者第0组，小兵第1组
            if (releaser.group == 0)
            {
                // Group 0 takes the +y pattern; every other group value takes the -y pattern.
                foreach (Vector2Int delt in deltTargetPos01)
                {
                    // Keeps only offsets that land on a key of mapCharaterDict. Example: a target
                    // at a map edge with no cell at (-1,0) gets fewer than six positions.
                    if (releaser.battleData.mapCharaterDict.ContainsKey(targetPos + delt))
                    {
                        posList.Add(targetPos + delt);
                    }
                }
            }
            else
            {
                foreach (Vector2Int delt in deltTargetPos02)
                {
                    if (releaser.battleData.mapCharaterDict.ContainsKey(targetPos + delt))
                    {
                        posList.Add(targetPos + delt);
                    }
                }
            }

            return posList;
        }
        public override string GetShortName()
        {
            return "奔雷";
        }
        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Thunder];
        }
    }
}

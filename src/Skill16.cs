/*
 * A water skill that hits the chosen enemy cell and its left and right neighbours. GetAOEPosList
 * keeps only the positions present in the battle map. SkillCalculate scales the caster's attack by
 * level and settles water damage on each target it is given.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace Alchemy
{
    public class Skill16 : SkillBase
    {
        private float[] damageRate = new float[] { 0.8f, 1f, 1.2f };
        /// <summary>
        /// Offsets from the target cell: the cell itself, one to the right and one to the left, all
        /// on the same row.
        /// </summary>
        private List<Vector2Int> deltTargetPos01 = new List<Vector2Int>()//作用范围
        {
            new Vector2Int(0,0),
            new Vector2Int(1,0),
            new Vector2Int(-1,0),
        };
        public Skill16()
        {
            key = SkillEnum.Skill16_Ripple;
            name = "涟漪";
            commonDescription = "对目标以及左右一格内敌人造成水属性伤害";
            targetType = TargetTypeEnum.MultiEnemy;
            actionStateKey = "SkillRelease01";
        }


        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            // Example: attack 40 at level 3 gives 40 * 1.2 = 48 before GetDamageDict01 builds the
            // per-target amounts.
            float damage = caster.attribute.attack * damageRate[skillData.level - 1];
            Dictionary<CharacterComponent, float> param = GetDamageDict01(targets, damage);
            foreach (CharacterComponent target in param.Keys)
            { //计算目标承受伤害
                // Each target is settled separately as water damage with its own amount.
                BattleSystem.Instance.DamageSettle(target, skillData, caster, param[target], DamageType.Water);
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
            foreach (Vector2Int delt in deltTargetPos01)
            {
                // Positions with no key in mapCharaterDict are dropped, so a target at a row edge
                // yields two positions instead of three.
                if (releaser.battleData.mapCharaterDict.ContainsKey(targetPos + delt))
                {
                    posList.Add(targetPos + delt);
                }
            }
            return posList;
        }
        public override string GetShortName()
        {
            return "涟漪";
        }
        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Water];
        }
    }
}

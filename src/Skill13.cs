/*
 * A single-partner heal that restores health equal to the caster's heal attribute, independent of
 * skill level. For AI use, it picks the partner with the lowest health-to-max-health ratio. If
 * there are no partners, it falls back to the releaser's own position.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace Alchemy
{
    public class Skill13 : SkillBase
    {
        public Skill13()
        {
            key = SkillEnum.Skill13_WaterHeal;
            name = "水愈";
            commonDescription = "以水灵之力使伤口愈合";
            targetType = TargetTypeEnum.SinglePartner;
            actionStateKey = "SkillRelease01";
        }

        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            foreach (CharacterComponent target in targets)
            {
                // The heal amount is the caster's heal attribute for every target; level plays no
                // part.
                BattleSystem.Instance.HealSettle(target, skillData, caster, caster.attribute.heal, HealType.health);
            }
        }
        public override Vector2Int AISelectTarget(SkillData skillData, CharacterComponent releaser)
        {
            CharacterComponent lowHealthComponent = null;
            float lowHealthRate = 0;
            foreach (CharacterComponent partner in releaser.battleData.GetPartnerGroup(releaser))
            {
                // The lowest health/maxHealth ratio wins. Only a strictly lower rate replaces the
                // pick, so on ties the earlier partner is kept. A partner at half health is chosen
                // over one at three quarters.
                float healthRate = partner.attribute.health / partner.attribute.maxHealth;
                if (lowHealthComponent == null || healthRate < lowHealthRate)
                {
                    lowHealthComponent = partner;
                    lowHealthRate = healthRate;
                }
            }
            if (lowHealthComponent != null)
            {
                return lowHealthComponent.GetSelfLogicPos();
            }
            // Reached only when GetPartnerGroup yields no partners.
            return releaser.GetSelfLogicPos();
        }
        public override bool IsSkillTarget(SkillData skillData, CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget02(skillData, releaser, targetPos);
        }
        public override string GetSkillDataName(SkillData skillData)
        {
            return name;
        }
        public override string GetShortName()
        {
            return "水愈";
        }
        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Water];
        }
    }
}

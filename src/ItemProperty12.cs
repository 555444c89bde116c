/*
 * Defines a property that raises Thunder damage dealt and lowers health, scaled by property level
 * 1 to 4. Putting it on cuts health once, and battle start stores the level and registers
 * DamageAdjust on the character.
 */
using UnityEngine;
namespace Alchemy
{
    public class ItemProperty12 : ItemPropertyBase
    {
        float[] param01 = new float[] { 0.1f, 0.2f, 0.3f, 0.5f };
        float[] param02 = new float[] { 0.05f, 0.1f, 0.15f, 0.2f };
        public ItemProperty12()
        {
            key = ItemPropertyEnum.AttackThunder01;
            name = "静磁";
            description = "电属伤害提升，生命值降低";
        }

        public override void PutOnCallback(Adventurer teamMember, Item.Property property)
        {
            // Level 2 multiplies health by 0.9.
            teamMember.attribute.health *= (1 - param02[property.level - 1]) ;
        }
        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            // The level goes under this property's own key, so a wind or water property worn
            // beside it keeps its own level.
            character.CommonCBParams["Property.AttackThunder01"] = property.level + "";
            character.BeforeDamageFun_1 += DamageAdjust;
        }

        private void DamageAdjust(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref DamageType amountType, bool isTarget)
        {
            // Only Thunder damage with isTarget false is changed, using the level stored on the
            // caster: level 4 turns 100 into 100 * 1.5 = 150.
            if (isTarget) return;
            if (amountType == DamageType.Thunder)
            {
                if (caster.CommonCBParams.ContainsKey("Property.AttackThunder01"))
                {
                    int level = int.Parse(caster.CommonCBParams["Property.AttackThunder01"]);
                    amount *= (param01[level - 1] + 1);
                }

            }
        }
    }
}

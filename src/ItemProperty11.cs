/*
 * Defines a property that raises Air damage dealt and lowers health, scaled by property level 1 to
 * 4 through two four-entry tables. Putting it on cuts health once; at battle start it stores the
 * level on the character and registers DamageAdjust.
 */
using UnityEngine;
namespace Alchemy
{
    public class ItemProperty11 : ItemPropertyBase
    {
        float[] param01 = new float[] { 0.1f,0.2f,0.3f,0.5f };
        float[] param02 = new float[] { 0.05f, 0.1f, 0.15f, 0.2f };
        public ItemProperty11()
        {
            key = ItemPropertyEnum.AttackAir01;
            name = "飞竹";
            description = "风属伤害提升，生命值降低";
        }

        /// <summary>
        /// Level 1 multiplies health by 0.95 and level 4 by 0.8.
        /// </summary>
        public override void PutOnCallback(Adventurer teamMember,Item.Property property)
        {
            teamMember.attribute.health *= (1- param02[property.level-1]);
        }
        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            character.CommonCBParams["Property.AttackAir01"] = property.level+"";
            character.BeforeDamageFun_1 += DamageAdjust;
        }

        private void DamageAdjust(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref DamageType amountType, bool isTarget)
        {
            // Returns early when isTarget is set, so only the caster side is changed; level 2
            // turns 100 Air damage into 120.
            if (isTarget) return;
            if(amountType == DamageType.Air)
            {
                if (caster.CommonCBParams.ContainsKey("Property.AttackAir01"))
                {
                    // The level is read from the caster's parameter map. int.Parse throws if the
                    // stored text is not an integer.
                    int level = int.Parse( caster.CommonCBParams["Property.AttackAir01"]);
                    amount *= (param01[level-1] + 1);
                }

            }
        }
    }
}

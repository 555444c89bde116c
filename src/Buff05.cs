/*
 * Firefly buff that, for a number of rounds, adds a fixed follow-up hit to primary-damage attacks
 * passing through its holder's damage hook. The hit is either primary or fire damage. The count
 * drops at round start, and the buff is removed at round end once the count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    //火萤术Buff
    public class Buff05 : BuffBase
    {
        private int leftRound; //剩余回合数
        private float firDamage; //附带的伤害数量
        private bool damageTran; //附带物理伤害(true)或者附带火焰属性伤害(false)

        public Buff05()
        {
            key = BuffEnum.Buff05_FireFly;
            name = "火萤术";
            description = "附带火焰伤害";
            showInGame = true;
            // Cover means that applying the buff again replaces the old one instead of stacking.
            sameBuffSettleEnum = SameBuffSettleEnum.Cover;
        }

        public override void SetParam(Dictionary<string, string> param)
        {
            leftRound = int.Parse(param["leftRound"]);
            firDamage = float.Parse(param["firDamage"]);
            // The flag is read from the key "damageTrans"; true makes the follow-up hit primary
            // damage, and false makes it fire damage.
            damageTran = bool.Parse(param["damageTrans"]);
        }

        public override void OnRoundStart(CharacterComponent character, ref bool waitInRoundStart)
        {
            leftRound--;
            BattleSystem.Instance.UpdateBuff(character);
        }
        
        public override void OnRoundEnd(CharacterComponent character)
        {
            // With leftRound 1, the count reaches zero at the first round start, and the buff
            // lasts until the end of that round.
            if (leftRound <= 0)
            {
                character.RemoveBuff(this);
            }
        }

        public override void OnAddBuff(CharacterComponent character)
        {
            character.BeforeDamageFun_1 += DamageAdjust;
            base.OnAddBuff(character);
        }

        public override void OnRemoveBuff(CharacterComponent character)
        {
            character.BeforeDamageFun_1 -= DamageAdjust;
            base.OnRemoveBuff(character);
        }

        /// <summary>
        /// 修改技能类型或者附带技能伤害
        /// </summary>
        public void DamageAdjust(SkillData skillData, CharacterComponent target, CharacterComponent caster ,
            ref float amount, ref DamageType amountType, bool isTarget)
        {
            // Ignores calls where isTarget is true; the follow-up hit fires only on primary damage
            // with isTarget false.
            if (isTarget) return;
            if (amountType == DamageType.Primary)
            {
                if (damageTran)
                {
                    // Unlike Buff04's thunder hit, this overload takes no skill or caster, and the
                    // original amount is left as it is.
                    BattleSystem.Instance.DamageSettle(target, firDamage, DamageType.Primary);
                }
                else
                {
                    BattleSystem.Instance.DamageSettle(target, firDamage, DamageType.Fire);
                }
            }
        }
        public override void GetDisplayData(out string iconText, out Color bg01Color, out Color textColor,
            out int number)
        {
            iconText = "萤";
            bg01Color = new Color32(164, 67, 66, 255);
            textColor = new Color32(217, 168, 97, 255);
            number = leftRound;
        }
        public override string GetActualNumberDescription()
        {
            if (damageTran)
            {
                // Damage is truncated for the text, so 12.7 shows as 12.
                return $"普通攻击附带{((int) firDamage)}物理伤害\n剩余{leftRound}回合";
            }

            return $"普通攻击附带{((int) firDamage)}火焰伤害\n剩余{leftRound}回合";
        }
    }
}

/*
 * Flash-thunder buff that multiplies the holder's speed for a number of rounds and, when
 * configured, adds a thunder hit to the holder's primary-damage attacks. SetParam must fill the
 * fields before OnAddBuff runs, because OnAddBuff reads hasThunderDamage to decide whether to hook
 * damage. OnRemoveBuff reads the same flag to unhook it. Each round start counts down and removes
 * the buff at once when the count reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    //闪身雷Buff
    public class Buff04 : BuffBase
    {
        private int leftRound; //剩余回合数
        private float speedChangeRate; //速度改变
        
        //下为额外部分
        private bool hasThunderDamage; //是否带有雷属性伤害
        private float thunderDamage; //雷伤数量

        public Buff04()
        {
            key = BuffEnum.Buff04_FlashLighting;
            name = "闪身雷";
            description = "速度增加";
            showInGame = true;
            sameBuffSettleEnum = SameBuffSettleEnum.Cover;
        }

        public override void SetParam(Dictionary<string, string> param)
        {
            leftRound = int.Parse(param["leftRound"]);
            // bool.Parse accepts only "True" or "False" in any casing; any other text throws.
            hasThunderDamage = bool.Parse(param["hasThunderDamage"]);
            speedChangeRate = float.Parse(param["speedChangeRate"]);
            thunderDamage = float.Parse(param["thunderDamage"]);
        }

        public override void OnRoundStart(CharacterComponent character, ref bool waitInRoundStart)
        {
            // Unlike freeze, removal happens here at round start, so leftRound 2 keeps the buff
            // through one round and removes it at the second round start.
            leftRound--;
            if (leftRound <= 0)
            {
                character.RemoveBuff(this);
            }
            BattleSystem.Instance.UpdateBuff(character);
        }

        public override void OnAddBuff(CharacterComponent character)
        {
            character.AddAttributeAdjustFun01(SpeedAddUp);
            // After the multiplier is registered, the current speed, truncated to int, is passed
            // to the battle system's speed adjustment; removal does the same after unregistering.
            BattleSystem.Instance.AdjustCharacterSpeed(character, (int) character.attribute.speed);
            if (hasThunderDamage)
            {
                character.BeforeDamageFun_1 += DamageAdjust;
            }

            base.OnAddBuff(character);
        }

        public override void OnRemoveBuff(CharacterComponent character)
        {
            character.RemoveAttributeAdjustFun01(SpeedAddUp);
            BattleSystem.Instance.AdjustCharacterSpeed(character, (int) character.attribute.speed);
            if (hasThunderDamage)
            {
                character.BeforeDamageFun_1 -= DamageAdjust;
            }

            base.OnRemoveBuff(character);
        }

        public void DamageAdjust(SkillData skillData, CharacterComponent target, CharacterComponent caster ,
            ref float amount, ref DamageType amountType, bool isTarget)
        {
            // Does nothing when isTarget is true; only calls with isTarget false and primary
            // damage add the thunder hit.
            if (isTarget) return;
            if (amountType == DamageType.Primary)
            {
                // The extra thunder hit is settled as separate damage, and amount and amountType
                // are left unchanged.
                BattleSystem.Instance.DamageSettle(target, skillData, caster, thunderDamage, DamageType.Thunder);
            }
        }

        public void SpeedAddUp(CharacterComponent character, CharacterComponent.Attribute attribute)
        {
            // The effect is multiplicative: speed 100 with a rate of 1.5 becomes 150, and the
            // description shows 150%.
            attribute.speed *= speedChangeRate;
        }
        
        public override void GetDisplayData(out string iconText, out Color bg01Color, out Color textColor,
            out int number)
        {
            iconText = "闪";
            bg01Color = new Color32(153, 171, 12, 255);
            textColor = new Color32(245, 244, 203, 255);
            number = leftRound;
        }

        public override string GetActualNumberDescription()
        {
            string res;
            if (hasThunderDamage)
            {
                res = $"速度提高至{speedChangeRate * 100}%,普通攻击附带{((int) thunderDamage)}雷电伤害\n剩余{leftRound}回合";
            }
            else
            {
                res = $"速度提高至{speedChangeRate * 100}%\n剩余{leftRound}回合";
            }

            return res;
        }
    }
}

/*
 * Armour-dissolve debuff that lowers the holder's primary resistance with a soft floor and lowers
 * water, fire, thunder and air resistance by a flat amount. It works through an attribute adjust
 * function that stays registered while the buff is on. Applying it again merges the two by keeping
 * the larger of each parameter and re-registering the function so the new values take effect.
 * Rounds count down at round start, and removal waits for round end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    //解甲术
    public class Buff06 : BuffBase
    {
        private int leftRound; //剩余回合数
        private float maxPrimaryResistanceReduce; //物理抗性下降数量,物抗过低数值为对应10%.
        private float otherResistanceReduce; // 其他抗性下降数量

        public Buff06()
        {
            key = BuffEnum.Buff06_ArmourDissolve;
            name = "解甲术";
            description = "降低身上抗性";
            showInGame = true;
            // With PasteParam, one copy is kept and PasteParam merges the newcomer's values into
            // it.
            sameBuffSettleEnum = SameBuffSettleEnum.PasteParam;
        }

        public override void SetParam(Dictionary<string, string> param)
        {
            leftRound = int.Parse(param["leftRound"]);
            maxPrimaryResistanceReduce = float.Parse(param["maxPrimaryResistanceReduce"]);
            otherResistanceReduce = float.Parse(param["otherResistanceReduce"]);
        }

        public override void OnRoundStart(CharacterComponent character, ref bool waitInRoundStart)
        {
            leftRound--;
            BattleSystem.Instance.UpdateBuff(character);
        }
        
        public override void OnRoundEnd(CharacterComponent character)
        {
            if (leftRound <= 0)
            {
                character.RemoveBuff(this);
            }
        }

        public override void OnAddBuff(CharacterComponent character)
        {
            character.AddAttributeAdjustFun02(ResistanceReduceFun);
            base.OnAddBuff(character);
        }

        public override void OnRemoveBuff(CharacterComponent character)
        {
            character.RemoveAttributeAdjustFun02(ResistanceReduceFun);
            base.OnRemoveBuff(character);
        }

        public override void PasteParam(BuffBase buffBase)
        {
            // Throws InvalidCastException if it is handed any other buff type.
            var target = (Buff06)buffBase;
            // Each field keeps the larger value, so a shorter or weaker cast never lowers the
            // existing one.
            if (leftRound < target.leftRound)
            {
                leftRound = target.leftRound;
            }

            if (maxPrimaryResistanceReduce < target.maxPrimaryResistanceReduce)
            {
                maxPrimaryResistanceReduce = target.maxPrimaryResistanceReduce;
            }

            if (otherResistanceReduce < target.otherResistanceReduce)
            {
                otherResistanceReduce = target.otherResistanceReduce;
            }
            // Uses the holder stored by the earlier OnAddBuff; removing and re-adding the adjust
            // function applies the merged values and refreshes the display.
            OnRemoveBuff(character);
            OnAddBuff(character);
        }

        //降低抗性
        //物理抗性直接减去对应数值,但是物抗低于0的话只会减去抗性值的低于的十分之一
        public void ResistanceReduceFun(CharacterComponent character, CharacterComponent.Attribute attribute)
        {
            // Resistance 30 with a reduction of 20 gives 10; a resistance of exactly 20 goes to
            // the else branch and ends at 0.
            if (attribute.primaryResistance > maxPrimaryResistanceReduce)
            {
                attribute.primaryResistance -= maxPrimaryResistanceReduce;
            }
            else
            {
                var last = maxPrimaryResistanceReduce;
                if (attribute.primaryResistance > 0)
                {
                    // Resistance 15 with a reduction of 20: the first 15 are removed at full rate
                    // and the remaining 5 at a tenth, ending at -0.5.
                    last -= attribute.primaryResistance;
                    attribute.primaryResistance = 0;
                    attribute.primaryResistance -= last * 0.1f;
                }
                else
                {
                    // When resistance is already at or below zero, only a tenth applies: -10 with
                    // a reduction of 20 ends at -12.
                    attribute.primaryResistance -= last * 0.1f;
                }
            }

            // The other four resistances drop by the full amount, with no floor.
            attribute.waterResistance -= otherResistanceReduce;
            attribute.fireResistance -= otherResistanceReduce;
            attribute.thunderResistance -= otherResistanceReduce;
            attribute.airResistance -= otherResistanceReduce;
        }
        public override void GetDisplayData(out string iconText, out Color bg01Color, out Color textColor,
            out int number)
        {
            iconText = "解";
            bg01Color = new Color32(97, 217, 171, 255);
            textColor = new Color32(197, 165, 165, 255);
            number = leftRound;
        }

        public override string GetActualNumberDescription()
        {
            string res;
            // The other resistances are mentioned only when their reduction is positive.
            if (otherResistanceReduce > 0)
            {
                res =
                    $"降低物抗至多{maxPrimaryResistanceReduce},降低其他抗性{otherResistanceReduce},\n剩余{leftRound}回合";
            }
            else
            {
                res = $"降低物抗至多{maxPrimaryResistanceReduce}\n剩余{leftRound}回合";
            }

            return res;
        }
    }
}

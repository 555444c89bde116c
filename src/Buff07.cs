/*
 * Weakness debuff that lowers all five resistances by a flat amount and keeps the holder from
 * acting while it lasts. As with freeze, each round start counts down and hooks show and hide text
 * for the skipped turn, while removal waits for round end. Adding the buff registers the
 * resistance adjust and the actionable check, and removing it unregisters both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    //虚弱
    public class Buff07 : BuffBase
    {
        private int leftRound; //剩余回合数
        private float resistanceReduce; // 抗性下降数量

        public Buff07()
        {
            key = BuffEnum.Buff07_SweepMillionsWeak;
            name = "虚弱";
            description = "千击后的虚弱状态";
            showInGame = true;
            // Ignore means that if the holder already has this debuff, the new one is dropped and
            // the old one keeps its rounds.
            sameBuffSettleEnum = SameBuffSettleEnum.Ignore;
        }

        public override void SetParam(Dictionary<string, string> param)
        {
            leftRound = int.Parse(param["leftRound"]);
            // Both keys are required; resistanceReduce applies equally to every resistance.
            resistanceReduce = float.Parse(param["resistanceReduce"]);
        }

        public override void OnRoundStart(CharacterComponent character, ref bool waitInRoundStart)
        {
            // With leftRound 2, the buff stays through two rounds and is removed at the end of the
            // second.
            leftRound--;
            BattleSystem.Instance.UnActionableFunBeforeWait += UnactionableStart;
            BattleSystem.Instance.UnActionableFunAfterWait += UnactionableEnd;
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
            character.CheckActionableFun += CheckActionable;
            base.OnAddBuff(character);
        }

        public override void OnRemoveBuff(CharacterComponent character)
        {
            character.RemoveAttributeAdjustFun02(ResistanceReduceFun);
            character.CheckActionableFun -= CheckActionable;
            base.OnRemoveBuff(character);
        }

        private void CheckActionable(CharacterComponent character, ref bool actionable)
        {
            // Overwrites the vote without reading it, so this handler always reports that the
            // holder cannot act.
            actionable = false;
        }

        //降低抗性
        public void ResistanceReduceFun(CharacterComponent character, CharacterComponent.Attribute attribute)
        {
            // There is no clamp: fire resistance 5 with a reduction of 10 becomes -5.
            attribute.primaryResistance -= resistanceReduce;
            attribute.waterResistance -= resistanceReduce;
            attribute.fireResistance -= resistanceReduce;
            attribute.thunderResistance -= resistanceReduce;
            attribute.airResistance -= resistanceReduce;
        }
        
        public override void GetDisplayData(out string iconText, out Color bg01Color, out Color textColor,
            out int number)
        {
            iconText = "虚";
            bg01Color = new Color32(151, 171, 154, 255);
            textColor = new Color32(168, 229, 146, 255);
            number = leftRound;
        }

        public override string GetActualNumberDescription()
        {
            // The reduction is truncated for display, so 7.9 shows as 7.
            return $"降低抗性{((int)resistanceReduce)},无法行动。\n剩余{leftRound}回合";
        }
        
        private void UnactionableStart(CharacterComponent character)
        {
            // Shows the holder's name with the weakened message; UnactionableEnd hides it again.
            BattleSystem.Instance.ShowActingWord($"{character.charName}处于虚弱中");
        }
        
        private void UnactionableEnd(CharacterComponent character)
        {
            BattleSystem.Instance.HideActingWord();
        }
    }
}

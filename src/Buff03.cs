/*
 * Freeze effect that stops its holder from acting. Once added, it forces the character's
 * actionable check to false. Each round start counts down and hooks text that the battle system
 * shows around the skipped turn. Removal is left to round end, so the last counted round is still
 * frozen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// 冻结
    /// </summary>
    public class Buff03 : BuffBase
    {
        private int leftRound; //剩余的回合数

        public Buff03()
        {
            key = BuffEnum.Buff03_Freeze;
            name = "冻结";
            description = "无法行动";
            showInGame = true;
            // Cover means a new freeze replaces the old one rather than stacking with it.
            sameBuffSettleEnum = SameBuffSettleEnum.Cover;
        }

        public override void OnRoundStart(CharacterComponent character, ref bool waitInRoundStart)
        {
            // Counts down first; removal waits until round end, so leftRound 1 still freezes the
            // current round.
            leftRound--;
            // These battle-system hooks first show and then hide the frozen message around the
            // unactionable wait.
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

        public override void SetParam(Dictionary<string, string> param)
        {
            // Only leftRound is read; with a value of 1, the buff is removed at the end of the
            // first round it counts.
            leftRound = int.Parse(param["leftRound"]);
        }

        public override void OnAddBuff(CharacterComponent character)
        {
            // The handler is subscribed before base.OnAddBuff is called, which stores the holder
            // and refreshes the buff display.
            character.CheckActionableFun += CheckActionable;
            base.OnAddBuff(character);
        }

        public override void OnRemoveBuff(CharacterComponent character)
        {
            character.CheckActionableFun -= CheckActionable;
            base.OnRemoveBuff(character);
        }

        private void CheckActionable(CharacterComponent character, ref bool actionable)
        {
            // Assigns false without reading the incoming value, so this handler always votes that
            // the holder cannot act.
            actionable = false;
        }

        private void UnactionableStart(CharacterComponent character)
        {
            BattleSystem.Instance.ShowActingWord($"{character.charName}处于冻结中");
        }
        
        private void UnactionableEnd(CharacterComponent character)
        {
            BattleSystem.Instance.HideActingWord();
        }
        
        public override void GetDisplayData(out string iconText, out Color bg01Color, out Color textColor,
            out int number)
        {
            iconText = "冻";
            bg01Color = new Color32(77, 142, 236, 255);
            textColor = new Color32(227, 255, 248, 255);
            number = leftRound;
        }

        public override string GetActualNumberDescription()
        {
            return $"被冻结无法行动\n剩余{leftRound}回合";
        }
    }
}

/*
 * Burn effect that deals fire damage to its holder at the start of each of its rounds, then counts
 * down and removes itself once the count reaches zero. Its damage and duration come from SetParam,
 * and the icon shows the rounds left.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// 燃烧
    /// </summary>
    public class Buff02 : BuffBase
    {
        private float damageEveryRound; //每次行动前造成的火属性伤害
        private int leftRound; //剩余的回合数
        
        public Buff02()
        {
            key = BuffEnum.Buff02_Burn;
            name = "燃烧";
            description = "每次行动前造成伤害";
            showInGame = true;
            // CasterIndependent keeps burns from different casters side by side, so each one ticks
            // on its own.
            sameBuffSettleEnum = SameBuffSettleEnum.CasterIndependent;
        }

        public override void OnRoundStart(CharacterComponent character, ref bool waitInRoundStart)
        {
            BattleSystem.Instance.DamageSettle(character, damageEveryRound, DamageType.Fire);
            BattleSystem.Instance.ClearPriorityHeadBoardLater(2f);
            // With leftRound 3, damage lands on three round starts, and the buff is removed during
            // the third round start, right after its last tick.
            leftRound--;
            if (leftRound <= 0)
            {
                character.RemoveBuff(this);
            }
            BattleSystem.Instance.UpdateBuff(character);
        }

        public override void SetParam(Dictionary<string, string> param)
        {
            // The keys "damage" and "leftRound" are both required: a missing key throws from the
            // dictionary indexer, and text that is not a number throws from Parse.
            damageEveryRound = float.Parse(param["damage"]);
            leftRound = int.Parse(param["leftRound"]);
        }

        public override void GetDisplayData(out string iconText, out Color bg01Color, out Color textColor,
            out int number)
        {
            iconText = "烧";
            bg01Color = new Color32(164, 67, 66, 255);
            textColor = new Color32(217, 168, 97, 255);
            number = leftRound;
        }

        public override string GetActualNumberDescription()
        {
            return $"每次行动前受到{((int) damageEveryRound)}火焰伤害\n剩余{leftRound}回合";
        }
    }
}

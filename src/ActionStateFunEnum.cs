/*
 * Lists the functions an action state can run; tooltips name the positional parameters of
 * MoveToTarget and DamageCaculate.
 */
using UnityEngine;

namespace Alchemy
{
    public enum ActionStateFunEnum
    {
        None=0,
        [Tooltip("P0 deltPosX P1 deltPosY P2 deltPosZ P3 duration")]
        MoveToTarget,
        [Tooltip("P SkillData.P ")]
        DamageCaculate,
        MoveBack,
        ActionEnd,

        CheckRemoveCharacter,
        MoveToProtectee,
        BattleSystemFun,
    }
}

/*
 * Marks a character as undead: when added, the buff subscribes its CanBeSelectFun to the
 * character's CanBeSelectFun hook, which receives the skill, target, caster and a ref result flag.
 */
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// 不死
    /// </summary>
    public class Buff01 : BuffBase
    {
        public Buff01()
        {
            key = BuffEnum.Buff01_UnDead;
        }

        public override void OnAddBuff(CharacterComponent character)
        {
            character.CanBeSelectFun += CanBeSelectFun;
        }

        public void CanBeSelectFun(SkillData skillData, CharacterComponent target, CharacterComponent caster,
            ref bool resBool)
        {
        }
    }
}

/*
 * Registers the double-attack skill with only its key, display name and animation state, and takes
 * every other behaviour from the SkillBase defaults.
 */
using UnityEngine;

namespace Alchemy
{
    public class Skill02 : SkillBase
    {
        public Skill02() : base()
        {
            key = SkillEnum.Skill02_DoubleAttack;
            name = "落英";
            commonDescription = "";
            actionStateKey = "SkillRelease01";
        }

        public override string GetShortName()
        {
            return "落英";
        }
    }
}

/*
 * Enumerations for skills, item effects and item properties.
 */
using System;

namespace Alchemy
{
	/// <summary>
	/// Numbering starts at 1, so each skill's value matches the number in its name; for example,
	/// Skill16_Ripple is 16. default(SkillEnum) is 0, which names no skill.
	/// </summary>
	[Serializable]
	public enum SkillEnum
	{
		Skill01_NormalAttack = 1,
		Skill02_DoubleAttack,
		Skill03_RedLotus,
		Skill04_ConeOfCold,
		Skill05_Cumulonimbus,

		Skill06_FlashLighting,
		Skill07_GuardOne,
		Skill08_SpringMud,
		Skill09_Acupuncture,
		Skill10_FireFly,

		Skill11_ArmourDissolve,
		Skill12_RunningThunder,
		Skill13_WaterHeal,
		Skill14_SweepMillions,
		Skill15_SheildGenerate,

		Skill16_Ripple
	}


	public enum ItemEffectEnum
	{
		None,
		Effect01_Supply
	}

	/// <summary>
	/// None is 0, the default value when no property is set.
	/// </summary>
	public enum ItemPropertyEnum
	{
		None,
		HighQuality,    // 更高的品质
		Sheild01,        // 设置1点盾值
		Sheild02,        // 设置2点盾值
		Heal01,
		Heal02,
		Health01,       // 设置1点生命值
		AttackPrimary01,
		Supply01,
		AttackFire01,
		AttackWater01,

		AttackAir01,
		AttackThunder01
	}
}

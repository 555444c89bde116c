using System;

namespace Alchemy
{
	/// <summary>
	/// None is zero, so an unset serialized field reads as no grade influence.
	/// </summary>
	[Serializable]
	public enum EffectGradeEnum
	{
		None,	// 默认值
		SkillData,      // 技能数据影响
		EffectData,     // 技能特效数影响
		Quality,        // 磁场品质影响
		Element,	// 磁场与技能元素影响
		Tag,           // 磁场与技能类型影响
		PropertyLevelUp,    // 磁场与技能属性提升
		ResultCount,		// 技能結果可以分解为多少个元素
		Attribute,			// 属性影响
		ResultChannge,      // 残血影响
	}
}

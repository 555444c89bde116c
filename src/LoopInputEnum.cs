/*
 * Input kinds numbered from 0; ItemID is the default value.
 */
namespace Alchemy
{
	public enum LoopInputEnum
	{
		ItemID,
		Tag,
		ItemIDList,
		TagList,
		EffectType,
		SkillType
	}
}

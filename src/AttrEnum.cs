/*
 * Attribute kinds; Health is 0, so it is the default value.
 */
namespace Alchemy
{
	public enum AttrEnum
	{
		Health,
		Sheild,
		Attack,
		Speed,
		Heal,

		PrimaryResistance,
		WaterResistance,
		FireResistance,
		AirResistance,
		ThunderResistance
	}
}

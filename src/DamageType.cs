/*
 * Damage elements, with Primary as 0 and the default value.
 */
using System;

namespace Alchemy
{
	[Serializable]
	public enum DamageType
	{
		Primary,
		Water,
		Fire,
		Air,
		Thunder
	}
}

using System;

namespace Alchemy
{
	/// <summary>
	/// Order is serialized; health is value zero.
	/// </summary>
	[Serializable]    // 结果状态
	public enum HealType
	{
		health,     // 残血
		sheild      // 残盾
	}
}

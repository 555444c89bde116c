/*
 * Buff identifiers numbered from 1, so Buff07_SweepMillionsWeak equals 7 and 0 names no buff.
 */
using System;

namespace Alchemy
{
	[Serializable]
	public enum BuffEnum
	{
		// 1为底层Id，方便+1和-1生成新Buff
		Buff01_UnDead = 1,
		Buff02_Burn,
		Buff03_Freeze,
		Buff04_FlashLighting,
		Buff05_FireFly,

		Buff06_ArmourDissolve,
		
		Buff07_SweepMillionsWeak
	}
}

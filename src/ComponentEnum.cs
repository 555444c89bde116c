/*
 * Component kinds numbered from 0, with BaseComponent as the default.
 */
using System;

namespace Alchemy
{
	[Serializable]
	public enum ComponentEnum
	{
		BaseComponent,
		AIComponent,
		CharacterComponent,
		ActionStateComponent,
		FloorGridComponent
	}
}

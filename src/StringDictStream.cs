/*
 * Serializable pair of a string key and a string value; a default instance holds two null strings.
 */
using System;

namespace Alchemy
{
	[Serializable]
	public struct StringDictStream
	{
		public string key;
		public string value;
	}
}

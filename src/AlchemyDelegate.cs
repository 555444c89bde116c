/*
 * Callback signatures that give a handler one index, two indices, a list of indices, or an Item.
 */
using System.Collections.Generic;

namespace Alchemy
{
	public delegate void DoubleIndexSelectFun(int indexOne, int indexTwo);
	public delegate void IndexSelectFun(int index);
	public delegate void ItemFixFun(Item resultItem);
	public delegate void MultIndexSelectFun(List<int> indexList);
}

/*
 * Map event kinds, with StartPoint as 0 and the default value.
 */
namespace Alchemy
{
	public enum MapEventType
	{
		StartPoint,
		TurningSavable,
		TurningUnsavable,
		DistrictEnd
	}
}

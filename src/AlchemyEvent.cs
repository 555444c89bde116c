/*
 * Enumerations for game-event actions, event triggers, and the comparison kinds a game-progress
 * condition can use.
 */
namespace Alchemy
{
	/// <summary>
	/// None is 0, so an unset or default value means no action.
	/// </summary>
	public enum GameEventActionCommonEnum
	{
		None,
		PlayWords,
		StopExploration,
		ContinueExploration,
		OpenBeginView,
		RegistGameProgressKey,
		RemoveMapPoint,
		AddMapPoint,
		OpenOtherView,
		ChangeSelectMapPoint
	}

	public enum GameEventTriggerEnum
	{
		None,
		Other,
		StartExploration,
		EndExploration,
		StartAlchemyBase,
		StartAlchemyLoop,
		OpenMapSelect
	}

	public enum GameProgressConditionEnum
	{
		Bool,
		ValueGreaterThan,
		ValueLessThan,
		ValueEqual,
		ValueGreaterThanOrEqual,
		ValueLessThanOrEqual,
		AllTrue,
		AllFalse,
		[UnityEngine.Tooltip("仅通过一次")]
		BoolOnce
	}
}

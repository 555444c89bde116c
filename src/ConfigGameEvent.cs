/*
 * Data-only asset holding a named table of game events plus extra event actions.
 */
using UnityEngine;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/GameEvent")]
    public class ConfigGameEvent : ScriptableObject
    {
        public string tableName;
        public string tableDes;
        public GameEvent[] gameEvents;
        public ExtraGameEvent[] otherEventActions;
    }
}

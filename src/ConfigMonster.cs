/*
 * Data-only asset holding a description and an array of monster definitions.
 */
using UnityEngine;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/Monster")]
    public class ConfigMonster : ScriptableObject
    {
        public string description;
        public Monster[] monsters;
    }
}

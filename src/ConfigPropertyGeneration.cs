/*
 * Data-only asset keyed by configKey, holding random-group configs for property count, property
 * type and property level.
 */
using UnityEngine;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/Item/PropertyGenerationConfig")]
    public class ConfigPropertyGeneration : ScriptableObject
    {
        public string configKey;
        public string configDescrip;
        public RandomGroup<int>.Config propertyCount;
        public RandomGroup<ItemPropertyEnum>.Config propertyType;
        public RandomGroup<int>.Config propertyLevel;

    }
}

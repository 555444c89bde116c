/*
 * Asset holding the authored array of property type configs, with no behavior of its own.
 */
using UnityEngine;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/Item/ExtraPropertyType")]
    public class ConfigExtraPropertyType : ScriptableObject
    {
        public PropertyTypeConfig[] propertyTypeConfigs;
    }
}

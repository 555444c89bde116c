/*
 * Serializable component base that stores its concrete type as an enum value, so mixed components
 * can be saved to JSON and rebuilt as the right subclass. GetJsonData runs the WriteToDreamData
 * hook and then serializes. ComponentFromJsonData reads the type field first, creates that
 * subclass by reflection, overwrites it from the same JSON and then runs ReadFromDreamData.
 */
using System;
using UnityEngine;

namespace Alchemy
{
    [Serializable]
    public class BaseComponent
    {
        [SerializeField]
        [HideInInspector]
        private ComponentEnum componentType;

        public ComponentEnum ComponentType { get => componentType; }


        public BaseComponent()
        {
            Init();
        }

        public virtual void Init()
        {
            // Every subclass name must equal a ComponentEnum member, or Enum.Parse throws; the
            // constructor runs this for each new instance.
            componentType = (ComponentEnum)Enum.Parse(typeof(ComponentEnum), this.GetType().Name);
        }

        public virtual string GetJsonData()
        {
            WriteToDreamData();
            return JsonUtility.ToJson(this);
        }

        public static BaseComponent ComponentFromJsonData(string jsonData)
        {
            BaseComponent component = new BaseComponent();
            JsonUtility.FromJsonOverwrite(jsonData, component);
            // The first pass into a plain BaseComponent only learns the type; a subclass type
            // triggers a second pass that fills that subclass's own fields.
            if (component.componentType != ComponentEnum.BaseComponent)
            {
                object nowComponent = Activator.CreateInstance(Type.GetType("Alchemy." + component.componentType.ToString()));
                JsonUtility.FromJsonOverwrite(jsonData, nowComponent);
                ((BaseComponent)nowComponent).ReadFromDreamData();
                return (BaseComponent)nowComponent;
            }
            return component;
        }

        public static BaseComponent CreateComponent(ComponentEnum componentEnum)
        {
            return (BaseComponent)Activator.CreateInstance(Type.GetType("Alchemy." + componentEnum.ToString()));
        }
        public static BaseComponent CreateComponent(string componentName)
        {
            return (BaseComponent)Activator.CreateInstance(Type.GetType("Alchemy." + componentName));
        }

        public virtual void WriteToDreamData()
        {

        }

        public virtual void ReadFromDreamData()
        {

        }
    }
}

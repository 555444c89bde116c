/*
 * MonoBehaviour holding a polymorphic component list, matched by ComponentType. Adding is skipped
 * when that type already exists, removal drops every entry of that type, and lookups return the
 * first match or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class Entity : MonoBehaviour
    {
        /// <summary>
        /// SerializeReference lets the list keep derived component instances with their own fields,
        /// rather than plain BaseComponent values.
        /// </summary>
        [SerializeReference]
        public List<BaseComponent> components = new List<BaseComponent>();

        public void AddComponent(ComponentEnum componentEnum)
        {
            if (components == null)
            {
                components = new List<BaseComponent>();
            }

            foreach (var item in components)
            {
                if (item.ComponentType == componentEnum)
                    return;
            }

            // Created by reflection from the enum name, so the enum member must match a class in
            // the Alchemy namespace.
            components.Add(BaseComponent.CreateComponent(componentEnum));
        }


        public void DeltComponent(ComponentEnum componentEnum)
        {
            if (components == null)
            {
                return;
            }

            // Iterates backwards so RemoveAt does not shift the entries still to be visited.
            for (int i = components.Count - 1; i >= 0; i--)
            {
                if (components[i].ComponentType == componentEnum)
                    components.RemoveAt(i);
            }
        }


        public bool HasComponent(ComponentEnum componentEnum)
        {
            if (components == null || components.Count == 0)
                return false;
            foreach (var item in components)
            {
                if (item.ComponentType == componentEnum)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The string overloads parse the name with Enum.Parse, which throws for a name that is not
        /// a ComponentEnum member.
        /// </summary>
        public bool HasComponent(string componentName)
        {
            return HasComponent((ComponentEnum)System.Enum.Parse(typeof(ComponentEnum), componentName));
        }

        public BaseComponent GetIComponent(string componentName)
        {
            ComponentEnum componentEnum = (ComponentEnum)System.Enum.Parse(typeof(ComponentEnum), componentName);

            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].ComponentType == componentEnum)
                    return components[i];
            }
            return null;

        }

        public BaseComponent GetIComponent(ComponentEnum componentType)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].ComponentType == componentType)
                    return components[i];
            }
            return null;

        }




    }
}

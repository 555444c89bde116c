/*
 * Scene singleton, running in edit mode too, that keeps the list of registered systems. Before
 * destroying an entity's GameObject, it removes the entity from every system's watch list. On
 * enable it makes sure a ConfigLoadTool component sits on the same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    [ExecuteAlways]
    public class ECSBaseTool : MonoBehaviour
    {
        private static ECSBaseTool instance;
        public static bool isEditMode = false;

        public static ECSBaseTool Instance { get => instance; }

        private List<BaseSystem> activeSystem;

        private ConfigLoadTool configLoadTool;
        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            instance = this;
            activeSystem = new List<BaseSystem>();
        }

        /// <summary>
        /// Initializes here too when no instance is set yet, so RegistSystem has a list to add to.
        /// </summary>
        void OnEnable()
        {
            if (!instance)
                Init();
            InitOtherTool();
        }

        void OnDisable()
        {

        }

        public void RegistSystem(BaseSystem system)
        {
            activeSystem.Add(system);
        }


        public void DestroyEntity(Entity entity)
        {
            foreach (var item in activeSystem)
            {
                item.RemoveWatchEntity(entity);
            }
            Destroy(entity.gameObject);
        }



        void InitOtherTool()
        {
            if (!gameObject.TryGetComponent(out configLoadTool))
            {
                configLoadTool = gameObject.AddComponent<ConfigLoadTool>();
            }
        }
    }
}

/*
 * MonoBehaviour base for systems that register themselves with the ECSBaseTool singleton on Start,
 * then run ElementRun on each non-null watched entity that holds every component named in
 * necessaryComponent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class BaseSystem : MonoBehaviour
    {
        public List<Entity> entityWatchList;

        protected string[] necessaryComponent = new string[] { };



        public virtual void Init()
        {
            ECSBaseTool.Instance.RegistSystem(this);
        }

        /// <summary>
        /// With an empty necessaryComponent array the loop never runs, so every entity qualifies;
        /// each name must parse as a ComponentEnum member.
        /// </summary>
        public virtual bool CanElementRun(Entity entityGB)
        {
            foreach (var item in necessaryComponent)
            {
                if (!entityGB.HasComponent(item))
                {
                    return false;
                }
            }
            return true;
        }

        public void RemoveWatchEntity(Entity entity)
        {
            entityWatchList.Remove(entity);
        }

        protected virtual void ElementRun(Entity entityGB)
        {

        }

        protected virtual void UpdateFun()
        {
            if (entityWatchList == null)
                return;
            foreach (var item in entityWatchList)
            {
                if (item != null && CanElementRun(item))
                {
                    ElementRun(item);
                }
            }
        }

        protected void Start()
        {
            Init();
        }
    }
}

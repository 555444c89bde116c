/*
 * Unlock table asset that adds map start points to ExplorationSystem when checked. Nothing is
 * added unless commonConditions pass; after that, each start point whose own conditions pass is
 * added.
 */
using UnityEngine;
using System;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/UnlockTable")]
    public class ConfigUnlockTable : ScriptableObject
    {
        [Serializable]
        public struct ConAndMapStartPoint
        {
            public GameProgressCondition[] conditions;
            public MapStartPoint startPoint;
        }

        public string description;

        public GameProgressCondition[] commonConditions;

        public ConAndMapStartPoint[] unlockStartPoints;

        /// <summary>
        /// Each call adds every passing start point again; no record of earlier additions is kept
        /// here.
        /// </summary>
        public void CheckUnlockTable()
        {
            if (!GameProgressCondition.IsUnlock(commonConditions))
            {
                return;
            }
            for (int i = 0; i < unlockStartPoints.Length; i++)
            {
                if (GameProgressCondition.IsUnlock(unlockStartPoints[i].conditions))
                {
                    ExplorationSystem.Instance.AddStartPoint(unlockStartPoints[i].startPoint);
                }
            }
        }
    }
}

/*
 * A map start location identified by district id, start distance and a temporary flag. Equality
 * compares all three fields. Ordering puts non-temporary points first, then sorts by the
 * configured district's id, then by distance.
 */
using UnityEngine;
using System;

namespace Alchemy
{
    [Serializable]
    public struct MapStartPoint:IEquatable<MapStartPoint>, IComparable<MapStartPoint>
    {
        public int districtID;
        public int startDistance;
        public bool isTemporary;

        public bool Equals(MapStartPoint other)
        {
            if (districtID != other.districtID) return false;
            if (startDistance != other.startDistance) return false;
            if (isTemporary != other.isTemporary) return false;
            return true;
        }
        /// <summary>
        /// 获取所在地区
        /// </summary>
        /// <returns></returns>
        public ExplorationSystem.RegionEnum GetRegion()
        {
            // The district id must exist in ExplorationSystem's district config, or the lookup
            // throws.
            ConfigDistrict district= ExplorationSystem.Instance.DistrictConfigDict[districtID];
            return district.region;
        }

        public int CompareTo(MapStartPoint startPointB)
        {
            // A temporary point always sorts after a non-temporary one, whatever its district or
            // distance.
            if (isTemporary && !startPointB.isTemporary) return 1;
            if (!isTemporary && startPointB.isTemporary) return -1;
            ConfigDistrict districtA= ExplorationSystem.Instance.DistrictConfigDict[districtID];   
            ConfigDistrict districtB = ExplorationSystem.Instance.DistrictConfigDict[startPointB.districtID];
            if (districtA.id<districtB.id) return -1;
            if (districtA.id>districtB.id) return 1;
            // Within the same district, the shorter start distance sorts first.
            if (startDistance < startPointB.startDistance) return -1;
            if (startDistance > startPointB.startDistance) return 1;
            return 0;
        }
    }
}

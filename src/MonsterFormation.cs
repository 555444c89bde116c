/*
 * Serializable formation of monster positions. GetMonsterPos returns a new list with every
 * position moved by +3 on y and leaves posList unchanged; for example, (1,0) becomes (1,3).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    [System.Serializable]
    public struct MonsterFormation
    {
        public List<Vector2Int> posList;
        public List<Vector2Int> GetMonsterPos()
        {
            List<Vector2Int> monsterPos = new List<Vector2Int>();
            for (int i = 0; i < posList.Count; i++)
            {
                monsterPos.Add(posList[i] + new Vector2Int(0, 3));
            }
            return monsterPos;
        }
    }
}

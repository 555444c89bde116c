/*
 * Ties a floor tile entity to its logic grid position and reports hover on it to the battle
 * system; clicks on a tile do nothing.
 */
using System;
using UnityEngine;

namespace Alchemy
{
    [Serializable]
    public class FloorGridComponent : BaseComponent
    {
        private Vector2Int logicPos;
        private Entity entity;


        public override void Init()
        {
            base.Init();
        }

        public void InitFloorGrid(Vector2Int pos, Entity entity)
        {
            // The position is stored before the events are wired, because MouseEnter reports it.
            logicPos = pos;
            this.entity = entity;
            InitColliderEvent();
        }

        private void InitColliderEvent()
        {
            EntityInteractTool colliderTool = entity.GetComponentInChildren<EntityInteractTool>();
            colliderTool.mouseEnterCB += MouseEnter;
            colliderTool.mouseExitCB += MouseExit;
            colliderTool.mouseDownCB += MouseDown;
        }
        private void MouseDown()
        {
        
        }
   
        private void MouseEnter()
        {
            
            // Hovering reports this tile's stored logic position as the hovered grid.
            BattleSystem.Instance.SetMouseOverGrid(logicPos);
        }

        private void MouseExit()
        {
            // Leaving a tile reports Vector2Int.zero, which no tile has (they start at (1,1)), so
            // nothing is hovered.
            BattleSystem.Instance.SetMouseOverGrid(Vector2Int.zero);
        }
    
    
    
    
    }
}

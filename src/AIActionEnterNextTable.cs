/*
 * Action that moves an AI entity down into another state table, named by the action's first
 * parameter.
 */
using UnityEngine;

namespace Alchemy
{
    public class AIActionEnterNextTable : AIActionBase
    {
        public override void EntryOn(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }

        public override void ExitOn(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }

        public override void Excute(AIComponent com, Entity entityGB, string[] actionParam)
        {
            AISystem.Instance.RunTable(actionParam[0], com, entityGB);
            Debug.Log("enter next table");
            // Peek now returns the state that RunTable pushed, so the child table's first action
            // runs in this same tick.
            com.stateTree.Peek().ExcuteAction(com, entityGB);
        }
    }
}

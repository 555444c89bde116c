/*
 * Holds an entity's AI progress as a stack of states whose top is the active one, plus the table
 * key used when the stack is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// AI组件
    /// </summary>
    [System.Serializable]
    public class AIComponent : BaseComponent
    {
        public string defaultTableKey;
        public Stack<AIState> stateTree;

        public override void Init()
        {
            stateTree = new Stack<AIState>();
            base.Init();
        }

        public void AddState(AIState state, Entity entityGB)
        {
            // The state is pushed before EntryOn is called, so it is already on top when its entry
            // hook runs.
            stateTree.Push(state);
            state.EntryOn(this, entityGB);
        }

        public override void WriteToDreamData()
        {
            
        }

        public override void ReadFromDreamData()
        {
            
        }
    }
}

/*
 * Action whose hooks all do nothing, so a state using it only waits for its exit condition to move
 * the AI on.
 */
using UnityEngine;

namespace Alchemy
{
    public class AIActionTableLoop : AIActionBase
    {
        public override void EntryOn(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }

        public override void ExitOn(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }

        public override void Excute(AIComponent com, Entity entityGB, string[] actionParam)
        {
        }
    }
}

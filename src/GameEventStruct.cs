/*
 * Serializable data shapes for configured game events. A GameEvent pairs a trigger type with
 * progress conditions and a list of actions, while an ExtraGameEvent replaces the trigger with a
 * string key used for lookup.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    [Serializable]
    public class GameEvent
    {
        public string gameEventName;
        public GameEventTriggerEnum triggerType;
        public GameProgressCondition[] gameProgressCondition;
        public GameEventAction[] gameEventActions;
    }


    
    [Serializable]
    public class GameEventAction
    {
        public GameEventActionCommonEnum commonActoinType;
        public string otherActionKey;
        public string[] actionParams;
    }

    [Serializable]
    public class ExtraGameEvent
    {
        public string key;
        public GameProgressCondition[] gameProgressCondition;
        public GameEventAction[] gameEventActions;
    }
}

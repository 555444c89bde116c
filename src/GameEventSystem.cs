/*
 * Loads game event definitions from resources during Awake and runs their actions on request.
 * Events are grouped in lists by trigger type, and extra events are stored by string key; callers
 * pass a trigger to CheckGameEvent or a key to CheckRegistGameEvent. Either path first tests the
 * event's conditions through GameProgressCondition.IsUnlock. Only when every condition passes does
 * it run each action in order, through a static table that maps a common action type to a handler
 * taking the action's string parameters. Handlers reach other systems through their static
 * Instance fields.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Alchemy
{
    public class GameEventSystem:MonoBehaviour
    {
        /// <summary>
        /// Set in InitData during Awake; other code reaches this system through it.
        /// </summary>
        public static GameEventSystem Instance;
        /// <summary>
        /// Events grouped by trigger type in load order; one trigger can hold many events.
        /// </summary>
        private Dictionary<GameEventTriggerEnum, List<GameEvent>> triggerEventDict;
        /// <summary>
        /// Extra events by key; a later duplicate key overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, ExtraGameEvent> extraActionDict;

        private delegate void ExcuteFun(string[] actionParams);
        /// <summary>
        /// Static handler table shared by every caller. An action type missing from it makes
        /// RunGameEventAction throw KeyNotFoundException, while ExcuteCommonFun simply returns.
        /// </summary>
        private static Dictionary<GameEventActionCommonEnum, ExcuteFun> actionDict = new Dictionary<GameEventActionCommonEnum, ExcuteFun>()
        {
            {GameEventActionCommonEnum.PlayWords,PlayWords },
            {GameEventActionCommonEnum.StopExploration, StopExploration },
            {GameEventActionCommonEnum.ContinueExploration, ContinueExploration },
            {GameEventActionCommonEnum.OpenBeginView, OpenBeginView },
            {GameEventActionCommonEnum.RegistGameProgressKey,RegistGameProgressKey},
            {GameEventActionCommonEnum.OpenOtherView,OpenOtherView },
            {GameEventActionCommonEnum.ChangeSelectMapPoint, ChangeSelectMapPoint},
        };

        private void Awake()
        {
            Init();
        }

        #region  初始化
        private void Init()
        {
            // Data must be created before config loading, because InitConfig fills both
            // dictionaries.
            InitData();
            InitConfig();
        }

        private void InitData()
        {
            Instance = this;
            triggerEventDict = new Dictionary<GameEventTriggerEnum, List<GameEvent>>();
            extraActionDict = new Dictionary<string, ExtraGameEvent>();
        }

        private void InitConfig()
        {
            // Loads every ConfigGameEvent asset under Config/GameEvent; the order in which they
            // are iterated decides the order of events within each trigger list.
            ConfigGameEvent[] configGameEvents = Resources.LoadAll<ConfigGameEvent>("Config/GameEvent");
            foreach (ConfigGameEvent configGameEvent in configGameEvents)
            {
                if (configGameEvent.gameEvents != null)
                {
                    foreach (GameEvent gameEvent in configGameEvent.gameEvents)
                    {
                        if (! triggerEventDict.ContainsKey(gameEvent.triggerType))
                        {
                            triggerEventDict[gameEvent.triggerType] = new List<GameEvent>();
                        }
                        triggerEventDict[gameEvent.triggerType].Add(gameEvent);
                    }
                }
                if (configGameEvent.otherEventActions != null)
                {
                    foreach (ExtraGameEvent extraEvent in configGameEvent.otherEventActions)
                    {
                        // A duplicate key is only logged; the assignment below still stores it, so
                        // the last one loaded wins.
                        if (extraActionDict.ContainsKey(extraEvent.key))
                        {
                            Debug.Log("GameEventSystem Wrong: Has duplicate registAction tableName :"+ configGameEvent.tableName+" key "+ extraEvent.key);
                        }
                        extraActionDict[extraEvent.key] = extraEvent;
                    }
                }
            }
        }

        #endregion

        public void CheckRegistGameEvent(string key)
        {
            // A null key or a key with no loaded extra event does nothing.
            if (key == null) return;
            if (!extraActionDict.ContainsKey(key)) return;
            // Every condition must pass, and a null or empty condition array always passes.
            // Conditions such as BoolOnce write to progress while they are being checked.
            if (! GameProgressCondition.IsUnlock(extraActionDict[key].gameProgressCondition))
            {
                return;
            }
            foreach (GameEventAction gameEventAction in extraActionDict[key].gameEventActions)
            {
                RunGameEventAction(gameEventAction);
            }
        }

        /// <summary>
        /// None, and any trigger with no loaded events, do nothing. Otherwise each event is checked
        /// and run in turn, so one event's actions can change the progress that the next event's
        /// conditions read.
        /// </summary>
        public void CheckGameEvent(GameEventTriggerEnum gameEventTrigger)
        {
            if (gameEventTrigger == GameEventTriggerEnum.None) return;
            if (!triggerEventDict.ContainsKey(gameEventTrigger)) return;
            foreach(GameEvent gameEvent in triggerEventDict[gameEventTrigger])
            {
                CheckAndRun(gameEvent);
            }
        }

        /// <summary>
        /// 如果条件成立，执行后返回true
        /// </summary>
        /// <param name="gameEvent"></param>
        /// <returns></returns>
        public bool CheckAndRun(GameEvent gameEvent)
        {
            // Reports whether the conditions passed, not whether the actions did anything.
            bool isUnlock = false;
            if (GameProgressCondition.IsUnlock(gameEvent.gameProgressCondition))
            {
                isUnlock = true;
                foreach (GameEventAction gameEventAction in gameEvent.gameEventActions)
                {
                    RunGameEventAction(gameEventAction);
                }
            }
            return isUnlock;
        }

        public void RunGameEventAction(GameEventAction gameEventAction)
        {
            // None is a no-op; any other type is looked up directly, and actionParams is passed on
            // unchanged.
            if (gameEventAction.commonActoinType == GameEventActionCommonEnum.None) return;
            actionDict[gameEventAction.commonActoinType].Invoke(gameEventAction.actionParams);
            
        }

        public static void ExcuteCommonFun(GameEventActionCommonEnum actionType,string[] actionParams)
        {
            // Unlike RunGameEventAction, an unknown type is skipped silently; no instance is
            // needed because the table is static.
            if (!actionDict.ContainsKey(actionType)) return;
            actionDict[actionType].Invoke(actionParams);
        }

        #region observer fun

        private static void PlayWords(string[] actionParams)
        {
            // Each parameter string becomes one conversation entry, in the same order.
            ConversationSystem.Instance.StartConversation(new List<string>(actionParams));
        }

        private static void StopExploration(string[] actionParams)
        {
            ExplorationSystem.Instance.StopExplorating();
        }

        private static void ContinueExploration(string[] actionParams)
        {
            ExplorationSystem.Instance.ContinueExplorating();
        }

        private static void OpenBeginView(string[] actionParams)
        {
            ViewManager.Instance.OpenBeginView();
        }

        private static void RegistGameProgressKey(string[] actionParams)
        {
            // Expects the progress key at index 0 and its value at index 1; the value overwrites
            // any existing one. Every unlock table is then rechecked, so the new key can unlock
            // content at once.
            GameProgressSystem.Instance.GameProgressDict[actionParams[0]]= actionParams[1];
            GameProgressSystem.Instance.CheckAllUnlockTables();
        }

        private static void OpenOtherView(string[] actionParams)
        {
            // Only this one view name is handled; any other name does nothing.
            if (actionParams[0] == "OpenMapSelectHelpView")
            {
                ViewManager.Instance.adventurerView.mapSelectView.helpView.OpenView();
            }
        }

        private static void ChangeSelectMapPoint(string[] actionParams)
        {
            // Parameters are district id, start distance and temporary flag, read by int.Parse and
            // bool.Parse, so text that does not parse throws FormatException. Example: "3", "10",
            // "false".
            MapStartPoint mapStartPoint = default(MapStartPoint);
            mapStartPoint.districtID=int.Parse( actionParams[0]);
            mapStartPoint.startDistance = int.Parse(actionParams[1]);
            mapStartPoint.isTemporary = bool.Parse(actionParams[2]);
            ExplorationSystem.RegionEnum region = mapStartPoint.GetRegion();
            // The district is selected only if this point is already listed among the unlocked
            // points of its region.
            if (ExplorationSystem.Instance.UnlockDistrictDict[region].Contains(mapStartPoint))
            {
                ViewManager.Instance.adventurerView.mapSelectView.SelectDistrict(mapStartPoint);
            }
        }
        #endregion

    }
}

/*
 * Advances each watched entity's action states every frame. At Init it loads every
 * ConfigActionState under Resources by key. Each frame, ElementRun adds the frame time to each
 * active state's CurTime, fires the config's timed functions whose windows contain that time, then
 * drops states that have finished. The functions are tweened moves, damage calculation and round
 * bookkeeping, dispatched by ActionStateFunEnum to BattleSystem, CharacterComponent and DOTween
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Alchemy
{
    /// <summary>
    /// 行动状态系统
    /// </summary>
    public class ActionStateSystem : BaseSystem
    {
        public static ActionStateSystem instance;

        public Dictionary<string, ConfigActionState> actionStateConfig;

        public override void Init()
        {
            necessaryComponent = new string[] { "ActionStateComponent" };
            instance = this;

            InitConfig();
        }

        /// <summary>
        /// Unity calls Update each frame; it forwards to the base class's UpdateFun.
        /// </summary>
        void Update()
        {
            UpdateFun();
        }

        void InitConfig()
        {
            actionStateConfig = new Dictionary<string, ConfigActionState>();
            UnityEngine.Object[] actionStateObj = Resources.LoadAll<ConfigActionState>("Config/ActionState");
            foreach (ConfigActionState confActionState in actionStateObj)
            {
                // Assets that share a key replace one another.
                actionStateConfig[confActionState.key] = confActionState;
            }
        }

        protected override void ElementRun(Entity entityGB)
        {
            ActionStateComponent actionStateCom = (entityGB.GetIComponent("ActionStateComponent") as ActionStateComponent);
            List<string> curActionKeys = actionStateCom.actionKeyList;
            // One delta is shared by every state run this frame.
            float deltTime = Time.deltaTime;

            // Count is re-read on each pass, so keys appended during the loop also run this frame.
            for (int i = 0; i < curActionKeys.Count; i++)
            {
                string key = curActionKeys[i];
                RunActionState(key, actionStateCom, entityGB, deltTime);
            }
            // Keys queued on curFrameNewActionKeys run once each here, last pushed first, until
            // the stack is empty.
            while (actionStateCom.curFrameNewActionKeys.Count>0)
            {
                string key = actionStateCom.curFrameNewActionKeys.Pop();
                RunActionState(key, actionStateCom, entityGB, deltTime);
            }

            // Removal runs only after every state has run, so a state's functions still fire on
            // the frame it ends. RemoveAt followed by i-- keeps the next key from being skipped.
            for(int i=0;i< curActionKeys.Count;i++)
            {
                string key = curActionKeys[i];
                // As in RunActionState, a key with no config asset is skipped.
                if (!actionStateConfig.ContainsKey(key))
                {
                    continue;
                }
                ConfigActionState confActionState= actionStateConfig[key];
                // These states ignore the countdown and leave only when something writes an
                // EndActionState entry into their data.
                if (confActionState.noCountdownOfRemove)
                {
                    if (actionStateCom.GetDiyDatas(key).ContainsKey("EndActionState"))
                    {
                        curActionKeys.RemoveAt(i);
                        i--;
                    }
                }
                else
                {
                    // An EndActionStateImmediately entry removes the state before its countdown
                    // ends.
                    if (actionStateCom.GetDiyDatas(key).ContainsKey("EndActionStateImmediately"))
                    {
                        curActionKeys.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        // Example: with countdownOfRemove 1.5 and frames of 0.5 s, CurTime reaches
                        // 1.5 on the third frame and the state is removed at the end of that
                        // frame.
                        float curTime = actionStateCom.GetDiyDatas(key)["CurTime"][0];
                        float endTime = actionStateConfig[key].countdownOfRemove;
                        if (curTime >= endTime)
                        {
                            // Only the list entry is removed; the key's data in actionDiyDatas
                            // stays.
                            curActionKeys.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }

        private void RunActionState(string actionStateKey, ActionStateComponent actionStateCom, Entity entityGB, float deltTime)
        {
            // A key with no config neither runs nor advances its CurTime.
            if (!actionStateConfig.ContainsKey(actionStateKey))
            {
                return;
            }
            ConfigActionState confActionState = actionStateConfig[actionStateKey];
            Dictionary<string, List<float>> actionDiyData = actionStateCom.GetDiyDatas(actionStateKey);
            // Time is added before the windows are tested, so the first frame is tested at one
            // delta past 0, not at 0.
            actionDiyData["CurTime"][0] += deltTime;
            float curTime = actionDiyData["CurTime"][0];
            if (confActionState.funDatas != null && confActionState.funDatas.Length > 0)
            {
                // funInvokeData holds one flag per function and is created on the first run. A
                // flag of 0 means not fired yet; 1 means a one-shot function has fired.
                if (!actionDiyData.ContainsKey("funInvokeData"))
                {
                    actionDiyData["funInvokeData"] = new List<float>();
                    for (int i = 0; i < confActionState.funDatas.Length; i++)
                    {
                        actionDiyData["funInvokeData"].Add(0);
                    }
                }
                for (int i = 0; i < confActionState.funDatas.Length; i++)
                {
                    ConfigActionState.FunInvokeData funData = confActionState.funDatas[i];
                    // One-shot functions run on the first frame inside their window, then set
                    // their flag so they never run again while this data lives.
                    if (funData.IsInInvokeTime(curTime) && !funData.runRepeated && actionDiyData["funInvokeData"][i] == 0)
                    {
                        ExcuteOtherActionFun(funData.funKeyEnum, entityGB, funData.funParams, actionDiyData, i);
                        actionDiyData["funInvokeData"][i] = 1;
                    }
                    else if (funData.IsInInvokeTime(curTime) && funData.runRepeated && actionDiyData["funInvokeData"][i] == 0)
                    {
                        // Repeated functions never set their flag, so they run on every frame
                        // whose time falls inside the window.
                        ExcuteOtherActionFun(funData.funKeyEnum, entityGB, funData.funParams, actionDiyData, i);
                    }
                }
            }
        }

        /// <summary>
        /// Each enum value is tested by its own if, and a value that matches none of them does
        /// nothing.
        /// </summary>
        private void ExcuteOtherActionFun(ActionStateFunEnum funKey, Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
            if (funKey == ActionStateFunEnum.MoveToTarget)
            {
                InvokeMoveToTarget(entityGB, methodParams, actionDiyData, index);
            }
            if (funKey == ActionStateFunEnum.DamageCaculate)
            {
                InvokeDamageCalculate(entityGB, methodParams, actionDiyData, index);
            }
            if (funKey == ActionStateFunEnum.MoveBack)
            {
                InvokeMoveBack(entityGB, methodParams, actionDiyData, index);
            }
            if (funKey == ActionStateFunEnum.ActionEnd)
            {
                InvokeSkillReleaseEnd(entityGB, methodParams, actionDiyData, index);
            }
            if (funKey == ActionStateFunEnum.CheckRemoveCharacter)
            {
                InvokeRemoveCharacter(entityGB, methodParams, actionDiyData, index);
            }
            if (funKey == ActionStateFunEnum.MoveToProtectee)
            {
                InvokeMoveToProtectee(entityGB, methodParams, actionDiyData, index);
            }
            if (funKey == ActionStateFunEnum.BattleSystemFun)
            {
                InvokeBattleSystemFun(entityGB, methodParams, actionDiyData, index);
            }
        }

        /// <summary>
        /// 执行移动函数。参数：x偏移，y偏移，z偏移，移动用时
        /// </summary>
        /// <param name="entityGB"></param>
        /// <param name="methodParams"></param>
        /// <param name="actionDiyData"></param>
        /// <param name="index"></param>
        private void InvokeMoveToTarget(Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
            // The offset stays zero unless all of the first three parameters parse as floats.
            Vector3 deltPos = new Vector3();
            if (methodParams.Length >= 3)
            {
                if (float.TryParse(methodParams[0], out float deltPosX) && float.TryParse(methodParams[1], out float deltPosY) && float.TryParse(methodParams[2], out float deltPosZ))
                {
                    deltPos = new Vector3(deltPosX, deltPosY, deltPosZ);
                }
            }
            
            CharacterComponent characterCom = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            Vector3 targetV3;
            // Group 0 adds the fixed (0, 0, -5) and the offset, while every other group subtracts
            // them, so the stop point is mirrored between group 0 and the rest. Example: if target
            // minus self is (0, 0, 10) for group 0 with no offset, the result is (0, 0, 5).
            if (characterCom.group == 0)
            {
                targetV3 = characterCom.GetTargetScenePos() - characterCom.GetSelfScenePos() + new Vector3(0, 0, -5) + deltPos;
            }
            else
            {
                targetV3 = characterCom.GetTargetScenePos() - characterCom.GetSelfScenePos() - new Vector3(0, 0, -5) - deltPos;
            }

            // The default duration is 0.5 s. float.TryParse sets time to 0 when the fourth
            // parameter fails to parse, which gives a zero-length tween.
            float time = 0.5f;
            if (methodParams.Length >= 4)
            {
                float.TryParse(methodParams[3], out time);
            }
            // The difference of scene positions is used as a local target, so the entity moves
            // relative to its parent; MoveBack later tweens it back to local zero.
            entityGB.transform.DOLocalMove(targetV3, time);
            BattleSystem.Instance.StartBloodLineMove(characterCom);
        }

        /// <summary>
        /// 执行伤害计算
        /// </summary>
        /// <param name="entityGB"></param>
        /// <param name="methodParams"></param>
        /// <param name="actionDiyData"></param>
        /// <param name="index"></param>
        private void InvokeDamageCalculate(Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
            CharacterComponent characterCom = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            characterCom.SkillCalculate();
        }

        /// <summary>
        /// 执行回归
        /// </summary>
        /// <param name="entityGB"></param>
        /// <param name="methodParams"></param>
        /// <param name="actionDiyData"></param>
        /// <param name="index"></param>
        private void InvokeMoveBack(Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
            // The blood line end is delayed by the same 0.3 s as the return tween.
            entityGB.transform.DOLocalMove(Vector3.zero, 0.3f);
            CharacterComponent characterCom = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            BattleSystem.Instance.DelayEndBloodLineMove(characterCom, 0.3f);
        }

        /// <summary>
        /// 执行技能释放结束处理
        /// </summary>
        /// <param name="entityGB"></param>
        /// <param name="methodParams"></param>
        /// <param name="actionDiyData"></param>
        /// <param name="index"></param>
        private void InvokeSkillReleaseEnd(Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
            // CheckRoundEnd is called after the SkillRelease01 task is marked finished.
            BattleSystem.Instance.ClearPriorityHeadBoard();
            BattleSystem.Instance.FinishRoundTask(BattleSystem.RoundTaskEnum.SkillRelease01);
            BattleSystem.Instance.CheckRoundEnd();
        }

        private void InvokeWaitForReleaseSkillAgain(Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
        }

        private void InvokeRemoveCharacter(Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
            CharacterComponent characterCom = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            // Follows the same order as skill end: the removal check, then finishing the
            // CharacterDead task, then the round-end check.
            BattleSystem.Instance.CheckRemoveCharater(characterCom);
            BattleSystem.Instance.FinishRoundTask(BattleSystem.RoundTaskEnum.CharacterDead);
            BattleSystem.Instance.CheckRoundEnd();
        }

        private void InvokeMoveToProtectee(Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
            CharacterComponent characterCom = (CharacterComponent)entityGB.GetIComponent("CharacterComponent");
            Vector3 targetV3;
            if (characterCom.group == 0)
            {
                // As in MoveToTarget, DeltProtectPos is added for group 0 and subtracted for other
                // groups; the duration here is fixed at 0.5 s.
                targetV3 = characterCom.GetProtecteeScenePos() - characterCom.GetSelfScenePos() + characterCom.DeltProtectPos;
            }
            else
            {
                targetV3 = characterCom.GetProtecteeScenePos() - characterCom.GetSelfScenePos() - characterCom.DeltProtectPos;
            }
            entityGB.transform.DOLocalMove(targetV3, 0.5f);
            BattleSystem.Instance.StartBloodLineMove(characterCom);
        }

        private void InvokeBattleSystemFun(Entity entityGB, string[] methodParams, Dictionary<string, List<float>> actionDiyData, int index)
        {
            // Calls the BattleSystem method named by the first parameter through reflection, with
            // no arguments. GetMethod(string) finds only public methods and returns null for an
            // unknown name, in which case Invoke throws NullReferenceException.
            typeof(BattleSystem).GetMethod(methodParams[0]).Invoke(BattleSystem.Instance, null);
        }

        public void AddWatchEntity(Entity entityGB)
        {
            entityWatchList.Add(entityGB);
        }
    }
}

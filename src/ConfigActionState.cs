/*
 * Asset describing one action state: its key, the timed functions it triggers, and when it is
 * removed. Removal comes after countdownOfRemove seconds or, when noCountdownOfRemove is set, only
 * on an explicit end marker.
 */
using UnityEngine;

namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/ActionState")]
    public class ConfigActionState : ScriptableObject
    {
        public string key;
        public FunInvokeData[] funDatas;
        public float countdownOfRemove;
        public bool noCountdownOfRemove;

        [System.Serializable]
        public class InvokeDataBase
        {
            public string label;
            public float invokeBeginTime;
            public float invokeEndTime;
            public bool noTimeLimit;
            public bool runRepeated;

            /// <summary>
            /// 当前时间是否是在调用时间段内
            /// </summary>
            /// <param name="curTime"></param>
            /// <returns></returns>
            public bool IsInInvokeTime(float curTime)
            {
                // The window is half-open, from invokeBeginTime up to but not including
                // realEndTime; noTimeLimit makes every time match.
                if(noTimeLimit)
                {
                    return true;
                }
                float realEndTime = invokeEndTime;
                // An end at or before the start becomes a 0.1 s window. For example, begin 1.0
                // with end 0 matches times from 1.0 up to but not including 1.1.
                if(invokeEndTime<=invokeBeginTime)
                {
                    realEndTime = invokeBeginTime + 0.1f;
                }
                if (curTime >= invokeBeginTime && curTime < realEndTime)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        [System.Serializable]
        public class FunInvokeData : InvokeDataBase
        {
            public ActionStateFunEnum funKeyEnum;
            public string[] funParams;
        }
    }
}

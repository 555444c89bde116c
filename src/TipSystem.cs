/*
 * Holds a scene-wide instance, set in Awake, that forwards tip requests to its TipView.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alchemy
{
    public class TipSystem : MonoBehaviour
    {
        public static TipSystem Instance;

        public TipView tipView;

        void Awake()
        {
            Init();
        }

        void Init()
        {
            Instance = this;
        }

        public void SetTipA(string word, Vector3 pos)
        {
            tipView.SetTipA(word, pos);
        }


        public void AddTipB(List<string> words, Vector3 markPos,bool markPosMiddle=false)
        {
            tipView.AddTipB(words, markPos,markPosMiddle);
        }
        /// <summary>
        /// Wraps the single word in a one-element list for the list overload of TipView.AddTipB.
        /// </summary>
        public void AddTipB(string word, Vector3 markPos, bool markPosMiddle = false)
        {
            var _list = new List<string>();
            _list.Add(word);
            tipView.AddTipB(_list, markPos, markPosMiddle);
        }
    }
}

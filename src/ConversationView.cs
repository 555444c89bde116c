/*
 * Plays dialogue text one character at a time and handles clicks on the board and the background.
 * A click while the text is still appearing shows the whole text at once. A click after it has
 * finished fires wordBoardEndClickCB.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Alchemy
{
    public class ConversationView : MonoBehaviour
    {
        public Button bgClick;
        public Text textWord;
        public Button btnWordBoradClick;

        public RectTransform rootWord;

        public UnityAction bgClickCB;
        public UnityAction wordBoardEndClickCB;

        private float wordDisplayInterval = 0.1f;

        /// <summary>
        /// Starts as true, so a click before any PlayWord goes straight to the end callback.
        /// </summary>
        private bool wordPlayEnd = true;
        private string totalWord;

        private IEnumerator animationFun;

        public void InitViewLogic()
        {
            InitEvent();
        }

        private void InitEvent()
        {

            // A background click runs the same skip-or-advance step as the board and then always
            // calls bgClickCB if it is set.
            bgClick.onClick.AddListener(() => 
            {
                OnClickWordBoard();

                if (bgClickCB != null)
                {
                    bgClickCB.Invoke();
                }
            });

            btnWordBoradClick.onClick.AddListener(OnClickWordBoard);
        }

        public void PlayWord(string word)
        {
            totalWord = word;
            wordPlayEnd = false;
            // The enumerator is kept so that OnClickWordBoard can stop this exact coroutine.
            animationFun = WordAnimation();

            StartCoroutine(animationFun);
        }

        private IEnumerator WordAnimation()
        {

            // The loop runs to Length inclusive so the last step shows the full text. For example,
            // "abc" shows "", "a", "ab" and then "abc", waiting 0.1 seconds after each, about 0.4
            // seconds in all.
            for (int i = 0; i <= totalWord.Length; i++)
            {
                textWord.text = totalWord.Substring(0, i);

                yield return new WaitForSeconds(wordDisplayInterval);
            }

            wordPlayEnd = true;
        }

        private void OnClickWordBoard()
        {
            if (wordPlayEnd)
            {
                if (wordBoardEndClickCB != null)
                {
                    wordBoardEndClickCB.Invoke();
                }
            }
            else
            {
                wordPlayEnd = true;
                StopCoroutine(animationFun);
                textWord.text = totalWord;
            }
        }
    }
}

/*
 * Singleton that plays a list of conversation lines one at a time through ConversationView.
 * StartConversation resets the index and shows the first line, and each end-of-board click from
 * the view calls PlayConversation again for the next line. The view closes once the list runs out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    public class ConversationSystem : MonoBehaviour
    {
        public static ConversationSystem Instance;

        public ConversationView conversationView;

        /// <summary>
        /// Shared with the view callback: the list being played and the index of the next line to
        /// show.
        /// </summary>
        List<string> playingWordList;
        int playingWordIndex;

        private void Awake()
        {
            Init();
        }

        void Init()
        {
            Instance = this;
            InitData();
            InitEvent();
        }

        void InitData()
        {
        }
        void InitEvent()
        {
            // Without this hook the conversation would never advance past the first line.
            conversationView.wordBoardEndClickCB += PlayConversation;
        }

        public void StartConversation(List<string> words)
        {
            playingWordList = words;
            playingWordIndex = 0;
            OpenView();
            PlayConversation();
        }

        void PlayConversation()
        {
            if (playingWordIndex < playingWordList.Count)
                PlayConversation(playingWordList[playingWordIndex]);
            else
                CloseView();
            playingWordIndex++;
        }

        void PlayConversation(string word)
        {
            // Example: "EventFun//X//a//b" splits into four parts; X must parse as a
            // GameEventActionCommonEnum member, and a and b become the parameters.
            string[] funcAll = word.Split("//");
            if (funcAll[0] == "EventFun")
            {
                CloseView();
                if (funcAll.Length > 1)
                {
                    GameEventActionCommonEnum eventFuncEnum = (GameEventActionCommonEnum)System.Enum.Parse(typeof(GameEventActionCommonEnum), funcAll[1]);
                    List<string> parameters = new List<string>();
                    if (funcAll.Length > 2)
                    {
                        for (int i = 2; i < funcAll.Length; i++)
                        {
                            parameters.Add(funcAll[i]);
                        }
                    }
                    GameEventSystem.ExcuteCommonFun(eventFuncEnum, parameters.ToArray());
                    return;
                }
            }
            else
            {
                conversationView.gameObject.SetActive(true);
                conversationView.PlayWord(word);
            }
            
        }

        void OpenView()
        {
            conversationView.gameObject.SetActive(true);
        }
        void CloseView()
        {
            conversationView.gameObject.SetActive(false);
        }
    }
}

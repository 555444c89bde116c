using System;
using System.Collections.Generic;
using System.IO;
using Alchemy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alchemy.Tests
{
    /// <summary>
    /// Loads the main scene through the game's own start, with an empty persistent data folder of
    /// its own, and plays the user's clicks as the Player does. An error or exception logged while
    /// the test runs fails it.
    /// </summary>
    public abstract class Scene : IDisposable
    {
        protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "alchemy-tests-" + Guid.NewGuid().ToString("N"));
        readonly List<string> logged = new List<string>();

        protected Scene()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder);
            Application.logMessageReceived += Record;
            Load();
        }

        protected void Load()
        {
            Engine.LoadScene(MainScene.Build);
            Engine.Step();
        }

        void Record(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception) logged.Add(condition + "\n" + stackTrace);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Record;
            if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
            if (logged.Count > 0) Assert.Fail("logged while the test ran:\n" + string.Join("\n", logged));
        }

        protected static GameObject Find(string path) => Engine.Find(path) ?? throw new ArgumentException("no such object: " + path);
        protected static void Click(string path) => Engine.Click(Find(path));
        protected static string Text(string path) => Find(path).GetComponent<Text>().text;

        /// <summary>New game from the begin view, clicking through the conversations it opens.</summary>
        protected static void NewGame()
        {
            Click("ViewManager/beginView/btnNew");
            CloseConversation();
        }

        /// <summary>Leaves the exploration through Exit and Confirm and clicks through the words the
        /// return plays, landing on the adventurer view.</summary>
        protected static void EndExploration()
        {
            Click("ViewManager/explorationMapView/btnExit");
            Click("ViewManager/explorationMapView/rootBag/btnConfirm");
            CloseConversation();
        }

        protected static void CloseConversation()
        {
            for (int i = 0; i < 20 && Find("ViewManager/conversationView").activeInHierarchy; i++)
                Click("ViewManager/conversationView/bgClick");
        }
    }
}

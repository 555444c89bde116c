using System;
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
    /// its own, and plays the user's clicks as the Player does.
    /// </summary>
    public abstract class Scene : IDisposable
    {
        protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "alchemy-tests-" + Guid.NewGuid().ToString("N"));

        protected Scene()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder);
            Load();
        }

        protected void Load()
        {
            Engine.LoadScene(MainScene.Build);
            Engine.Step();
        }

        public void Dispose()
        {
            if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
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

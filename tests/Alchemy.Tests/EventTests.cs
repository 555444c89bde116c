/*
 * Checks events driven by GameProgressDict keys: the opening conversation that pauses the walk,
 * the start points unlocked by progress keys, and map-select events. Those events run only while
 * their conditions hold, and a BoolOnce key lets an event run a single time. The help view's pan,
 * close and reopen behaviour is also checked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Alchemy.Tests
{
    public class EventTests : Scene
    {
        const string Words = "ViewManager/conversationView/";
        const string MapSelect = "ViewManager/adventurerView/mapSelectView/";
        const string Help = MapSelect + "helpView/";

        [Fact]
        public void FirstExplorationTalkStopsTheWalkUntilItsEventFunLine()
        {
            Click("ViewManager/beginView/btnNew");
            // One second after a new game the conversation is open and the stop button reads 走, so
            // the walk is paused.
            Engine.Run(1);
            Assert.True(Find(Words).activeSelf);
            Assert.Equal("走", Text("ViewManager/explorationMapView/btnStop"));
            Click(Words + "bgClick");
            Assert.Equal("师父：后山竹林灵草遍地，你们去采些回来，路上小心野兽。", Text(Words + "textWord"));
            Click(Words + "bgClick");
            // Five seconds of play pass before the check, and the conversation still shows this
            // line and stays open until the next click.
            Engine.Run(5);
            Assert.Equal("林青：弟子明白，这就出发。", Text(Words + "textWord"));
            Click(Words + "bgClick");
            Assert.False(Find(Words).activeSelf);
            // When the conversation closes the button reads 停 again, so the walk has resumed.
            Assert.Equal("停", Text("ViewManager/explorationMapView/btnStop"));
        }

        [Fact]
        public void ProgressKeyOfFirstExplorationUnlocksTheLakeStartPoint()
        {
            NewGame();
            EndExploration();
            Click("ViewManager/adventurerView/btnSend");
            Click(MapSelect + "btnRegion");
            var regions = new List<string>();
            // Only active cells are named, so cells left inactive in the list are not counted.
            // Exactly two regions are expected, in this order.
            foreach (Transform cell in Find(MapSelect + "scrollSelect/content").transform)
                if (cell.gameObject.activeSelf) regions.Add(cell.Find("textName").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(new[] { "青莲后山", "云梦湖" }, regions);
        }

        [Fact]
        public void MapSelectEventsRunOnlyWhileTheirConditionsHoldAndBoolOnceOnce()
        {
            NewGame();
            // Without AfterRookie the lake event's condition fails, so the first send shows help
            // and the bamboo district.
            GameProgressSystem.Instance.GameProgressDict.Remove("AfterRookie");
            EndExploration();
            Click("ViewManager/adventurerView/btnSend");
            Assert.True(Find(Help + "rootMain").activeSelf);
            Assert.Equal("后山竹林", Text(MapSelect + "textDistrictName"));
            Click(Help + "rootMain/btnClose");
            Click(MapSelect + "btnBG");

            // The failed AfterRookie check left the lake event's BoolOnce key unused.
            GameProgressSystem.Instance.GameProgressDict["AfterRookie"] = "True";
            Click("ViewManager/adventurerView/btnSend");
            // With AfterRookie set, the lake event runs once instead of opening help, and the next
            // send goes back to 后山竹林, so its BoolOnce key is spent.
            Assert.False(Find(Help + "rootMain").activeSelf);
            Assert.Equal("云梦湖畔", Text(MapSelect + "textDistrictName"));
            Click(MapSelect + "btnBG");
            Click("ViewManager/adventurerView/btnSend");
            Assert.Equal("后山竹林", Text(MapSelect + "textDistrictName"));
        }

        [Fact]
        public void HelpOpensPansAndClosesAndReopensCentred()
        {
            NewGame();
            EndExploration();
            Click("ViewManager/adventurerView/btnSend");
            var texture = Find(Help + "rootMain/rootTexture").transform;
            // Moves the close button to a known world position so it can serve as the drag target.
            // Dragging dragBoard onto it must bring the texture to that same position.
            Find(Help + "rootMain/btnClose").transform.position = new Vector3(120, 40, 0);
            Engine.Drag(Find(Help + "rootMain/dragBoard"), Find(Help + "rootMain/btnClose"));
            Assert.Equal(new Vector3(120, 40, 0), texture.position);
            Click(Help + "rootMain/btnClose");
            Assert.False(Find(Help + "rootMain").activeSelf);
            Click(Help + "btnHelp");
            Assert.True(Find(Help + "rootMain").activeSelf);
            // Reopening through btnHelp must put the texture back at its centred local position.
            Assert.Equal(Vector3.zero, texture.localPosition);
        }
    }
}

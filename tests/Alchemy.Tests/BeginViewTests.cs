/*
 * Checks the begin view's five save slots: starting a new game, and saving and loading through the
 * slots. Each test starts from the scene that Scene loads into its own empty data folder. NewGame
 * and EndExploration bring play to the adventurer view, and MoveAdventurer and SaveInSlot click
 * through the formation and slot controls. The save-and-load tests copy state out of the game
 * systems and call Load to rebuild the scene, which keeps the same data folder and so the saved
 * file. They then pick a slot, press btnLoad and compare the state with the copies.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Alchemy.Tests
{
    public class BeginViewTests : Scene
    {
        const string Begin = "ViewManager/beginView/";
        const string Adventurer = "ViewManager/adventurerView/";
        const string Grid = Adventurer + "adventurerFormationView/rootGrid/";
        /// <summary>
        /// The text of the tip clone that tipView shows after a save. Tests read it through
        /// Engine.Find so they can check that it has gone.
        /// </summary>
        const string Tip = "ViewManager/tipView/rootTipB/tempTipB(Clone)/text";

        /// <summary>
        /// All slots share this one file in the test's own data folder, so a test can read it to
        /// see whether anything was written.
        /// </summary>
        string SaveFile => Path.Combine(dataFolder, "SaveDatas.json");

        [Fact]
        public void StartShowsFiveEmptySlots()
        {
            // Slots are children 0 to 4 of rootFileSelect, and child 3 of each slot holds its
            // label, which reads 空 while the slot is empty.
            for (int i = 0; i < 5; i++)
                Assert.Equal("空", Text($"ViewManager/beginView/rootFileSelect/{i}/3"));
            Assert.True(Find("ViewManager/beginView/btnNew").activeInHierarchy);
        }

        [Fact]
        public void NewGameFillsTheBagUnlocksTheStartAndExplores106()
        {
            NewGame();
            // The starting bag, in order: four 1001, two 1007 and two 1009, eight items in all.
            Assert.Equal(new[] { 1001, 1001, 1001, 1001, 1007, 1007, 1009, 1009 }, ItemSystem.Instance.GetBagList().Select(item => item.itemID));
            // This point has every field at its default except districtID, so the check passes
            // only if an unlocked point equals it under MapStartPoint's own equality.
            Assert.Contains(new MapStartPoint { districtID = 106 }, ExplorationSystem.Instance.UnlockDistrictDict.Values.SelectMany(points => points));
            Assert.True(Find("ViewManager/explorationMapView").activeInHierarchy);
            Assert.Contains(ExplorationSystem.Instance.DistrictConfigDict[106].districtName, Text("ViewManager/explorationMapView/textHeadTip"));
            // After half a second the begin view's scroll content must have reached x = -1600.
            Engine.Run(0.5f);
            Assert.Equal(-1600, ViewManager.Instance.beginView.rootScroll.content.localPosition.x);
            Assert.True(Find(Begin + "btnSave").activeSelf);
        }

        [Fact]
        public void SaveThenLoadInAFreshSceneRestoresTheSavedState()
        {
            NewGame();
            EndExploration();
            // Puts item 2101 of quality 60 into the bag so that the next three clicks can equip it
            // from the first bag cell.
            ItemSystem.Instance.BagAddItems(ItemSystem.Instance.InitNewItem(2101, 60));
            Click(Adventurer + "rootTeam/rootCharactor (1)/rootItem/rootEquip (3)/btnClickBoard");
            Click(Adventurer + "rootBag/bagView/rootItem/tempItem (1)");
            Click(Adventurer + "rootBag/bagView/btnSelect");
            MoveAdventurer(2, 7);
            SaveInSlot(2);
            // Slot index 2 is the third slot, so its label changes from 空 to 存档三.
            Assert.Equal("存档三", Text(Begin + "rootFileSelect/2/3"));
            Assert.Equal("保存成功", Text(Tip));
            // Waiting 2.1 s checks that the save tip removes itself within that time.
            Engine.Run(2.1f);
            Assert.Null(Engine.Find(Tip));
            // Every value is copied into a new list or dictionary, so the comparison after Load
            // does not read the same objects the reload rebuilds.
            var bag = ItemSystem.Instance.GetBagList().Select(item => (item.itemID, item.quality)).ToList();
            var equip = ExplorationSystem.Instance.GetTeamEquip(0, 2);
            var formation = new List<Vector2Int>(ExplorationSystem.Instance.AdventurersFormation);
            var startPoints = ExplorationSystem.Instance.UnlockDistrictDict.Values.SelectMany(points => points).ToList();
            var progress = new Dictionary<string, string>(GameProgressSystem.Instance.GameProgressDict);

            // Reloads the scene in the same data folder, so the in-memory systems start over while
            // SaveDatas.json stays on disk.
            Load();
            Click(Begin + "rootFileSelect/2/btnClickBag");
            Click(Begin + "btnLoad");
            Assert.Equal(bag, ItemSystem.Instance.GetBagList().Select(item => (item.itemID, item.quality)));
            // The equipment read back must be item 2101 with the quality it had before the save.
            Assert.Equal((2101, equip.quality), (ExplorationSystem.Instance.GetTeamEquip(0, 2).itemID, ExplorationSystem.Instance.GetTeamEquip(0, 2).quality));
            Assert.Equal(formation, ExplorationSystem.Instance.AdventurersFormation);
            Assert.Equal(startPoints, ExplorationSystem.Instance.UnlockDistrictDict.Values.SelectMany(points => points));
            Assert.Equal(progress, GameProgressSystem.Instance.GameProgressDict);
            Assert.True(Find(Begin + "btnSave").activeSelf);
        }

        /// <summary>Catches a saved slot sharing the formation list with play, and the empty
        /// (null) equipment slots of a slot saved in this session, both of which made Load throw.</summary>
        [Fact]
        public void LoadOfASlotSavedInThisSessionBringsBackItsFormation()
        {
            NewGame();
            EndExploration();
            MoveAdventurer(2, 7);
            SaveInSlot(0);
            var formation = new List<Vector2Int>(ExplorationSystem.Instance.AdventurersFormation);
            // Goes back to play and moves a second adventurer, changing the live formation after
            // the save, so the load has to undo that move.
            Click(Begin + "btnExploration");
            MoveAdventurer(7, 12);
            Click(Begin + "rootFileSelect/0/btnClickBag");
            Click(Begin + "btnLoad");
            Assert.Equal(formation, ExplorationSystem.Instance.AdventurersFormation);
            // The saved formation has the adventurer moved from cell 2 into cell 7, so after the
            // load cell 7 shows 林青.
            Assert.Equal("林青", Text(Grid + "7/rootCharacter/textCharacter"));
        }

        [Fact]
        public void SaveOrLoadWithoutASlotAndLoadOfAnEmptySlotDoNothing()
        {
            NewGame();
            EndExploration();
            Click(Adventurer + "btnExit");
            // With no slot selected, pressing Save must leave the save file as an empty string and
            // show no tip.
            Click(Begin + "btnSave");
            Assert.Equal("", File.ReadAllText(SaveFile));
            Assert.Null(Engine.Find(Tip));
            // Fills slot 2 so that the reloaded scene has one saved slot, which the load attempts
            // below never select.
            SaveInSlot(2);

            Load();
            // Three attempts follow: one with no slot selected, then the empty slots 0 and 4. A
            // hidden Save button and an empty bag show that none of them loaded anything.
            Click(Begin + "btnLoad");
            Click(Begin + "rootFileSelect/0/btnClickBag");
            Click(Begin + "btnLoad");
            Click(Begin + "rootFileSelect/4/btnClickBag");
            Click(Begin + "btnLoad");
            Assert.False(Find(Begin + "btnSave").activeSelf);
            Assert.Empty(ItemSystem.Instance.GetBagList());
        }

        /// <summary>Drags the adventurer in one formation cell to another, from the adventurer view,
        /// and goes back to the begin view.</summary>
        static void MoveAdventurer(int from, int to)
        {
            // Must be called from the adventurer view. btnBg closes the formation view before
            // btnExit returns to the begin view.
            Click(Adventurer + "btnFormation");
            Engine.Drag(Find(Grid + from), Find(Grid + to));
            Click(Adventurer + "adventurerFormationView/btnBg");
            Click(Adventurer + "btnExit");
        }

        /// <summary>
        /// Must be called from the begin view. Selecting the slot first gives btnSave a target, and
        /// without a selection Save writes nothing, as the empty-slot test checks.
        /// </summary>
        static void SaveInSlot(int slot)
        {
            Click(Begin + $"rootFileSelect/{slot}/btnClickBag");
            Click(Begin + "btnSave");
        }
    }
}

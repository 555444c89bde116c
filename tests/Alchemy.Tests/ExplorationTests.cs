/*
 * Drives start-point selection and exploration at fixed random seeds. Each test reaches a known
 * point through WalkToPickup, WalkToCamp or NewGame and then checks the run bag, the head tip and
 * the unlocked start points. CampKept tells whether the temporary camp point is still recorded for
 * its region, which is how tests see a point being recorded or used up.
 */
using UnityEngine;
using Xunit;

namespace Alchemy.Tests
{
    /// <summary>Start-point select and exploration. District 106 puts the 野果 pickup at 5,
    /// a wolf at 10 and an event (camp or lake path) at 15; seed 1 gives two pickup items and the camp.</summary>
    public class ExplorationTests : Scene
    {
        const string Map = "ViewManager/explorationMapView/";
        const string Bag = Map + "rootBag/bagView/";
        static ExplorationSystem Exploration => ExplorationSystem.Instance;
        /// <summary>
        /// The temporary point that the camp event is expected to offer: district 106 at 20.
        /// CampKept compares against it with Contains, so MapStartPoint's equality decides the
        /// match.
        /// </summary>
        static readonly MapStartPoint Camp = new MapStartPoint { districtID = 106, startDistance = 20, isTemporary = true };

        static void WalkToPickup()
        {
            NewGame();
            // Seeding just before the walk fixes which pickup items are drawn. After 3.1 s the
            // walk reaches the pickup at 5.
            Random.InitState(1);
            Engine.Run(3.1f);
        }

        static void WalkToCamp()
        {
            NewGame();
            // Restarting at 10 begins at the wolf, and automatic skill release lets that fight end
            // without input before the walk reaches the event at 15.
            BattleSystem.Instance.autoReleaseSkill = true;
            Random.InitState(1);
            Exploration.StartExploration(106, 10);
            Engine.Run(3.1f);
            CloseConversation();
            Assert.Equal("发现一个出发点", Text(Map + "rootTip/tipView/rootTipText/textTipTitle"));
            Assert.True(Exploration.explorationMapView.textTipCountDown.gameObject.activeInHierarchy);
        }

        static bool CampKept() => Exploration.UnlockDistrictDict[ExplorationSystem.RegionEnum.MountGreenLotus].Contains(Camp);

        [Fact]
        public void WalkReachesPickupAndFillsRunBag()
        {
            NewGame();
            Assert.Empty(Exploration.GetExplorationBag());
            Engine.Run(3.1f);
            Assert.NotEmpty(Exploration.GetExplorationBag());
            // The head tip shows region, district and the distance of 5 where the pickup lies.
            Assert.Equal("青莲后山·后山竹林·5里", Text(Map + "textHeadTip"));
            Assert.StartsWith("获得 ", Text("ViewManager/tipView/rootTipB/tempTipB(Clone)/text"));
        }

        [Fact]
        public void RecordingFoundStartPointKeepsItAndHidesCountdown()
        {
            WalkToCamp();
            // Button 0 records the offered point, and the stop button then reads 停 again.
            Click(Map + "rootTip/tipView/rootTipBtn/0");
            Assert.True(CampKept());
            Assert.False(Exploration.explorationMapView.textTipCountDown.gameObject.activeInHierarchy);
            Assert.Equal("停", Exploration.explorationMapView.btnStop.GetComponentInChildren<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void AutoChoiceRecordsStartPointAfterTenSeconds()
        {
            WalkToCamp();
            // After 9.5 s the point is not yet kept, and by 10.5 s it is, so the automatic choice
            // lands between the two.
            Engine.Run(9.5f);
            Assert.False(CampKept());
            Engine.Run(1f);
            Assert.True(CampKept());
            Assert.False(Find(Map + "rootTip").activeInHierarchy);
        }

        [Fact]
        public void BagPausesAndDiscardTakesEverySelectedItem()
        {
            WalkToPickup();
            Assert.Equal(2, Exploration.GetExplorationBag().Count);
            Click(Map + "btnBag");
            // While the bag is open three seconds pass, yet the head tip still reads 5, so the
            // walk is paused.
            Engine.Run(3f);
            Assert.Equal("青莲后山·后山竹林·5里", Text(Map + "textHeadTip"));
            Click(Bag + "rootItem/tempItem (1)");
            Click(Bag + "rootItem/tempItem (2)");
            Click(Bag + "rootExtraButton/Delt");
            Assert.Empty(Exploration.GetExplorationBag());
            Assert.False(Find(Bag + "rootItem/tempItem (1)").activeSelf);
        }

        [Fact]
        public void ExitAndConfirmMoveRunBagIntoMainBag()
        {
            WalkToPickup();
            // Keeps the second run-bag item, then discards the first and confirms. The main bag
            // grows from eight starting items to nine, and an ItemUnlock key appears for the kept
            // item.
            var kept = Exploration.GetExplorationBag()[1];
            Click(Map + "btnExit");
            Click(Bag + "rootItem/tempItem (1)");
            Click(Bag + "rootExtraButton/Delt");
            Click(Map + "rootBag/btnConfirm");
            Assert.Equal(9, ItemSystem.Instance.GetBagList().Count);
            Assert.Contains(kept, ItemSystem.Instance.GetBagList());
            Assert.True(GameProgressSystem.Instance.GameProgressDict.ContainsKey("ItemUnlock" + kept.itemID));
            Assert.Empty(Exploration.GetExplorationBag());
            Assert.True(Find("ViewManager/adventurerView").activeInHierarchy);
        }

        [Fact]
        public void MapSelectStartsFromTemporaryPointAndUsesItUp()
        {
            NewGame();
            // Adds the camp point before leaving, so the map select lists it as a second district
            // cell marked 【临时】.
            Exploration.AddStartPoint(Camp);
            Click(Map + "btnExit");
            Click(Map + "rootBag/btnConfirm");
            CloseConversation();
            const string select = "ViewManager/adventurerView/mapSelectView/";
            Click("ViewManager/adventurerView/btnSend");
            Click(select + "btnRegion");
            Click(select + "scrollSelect/content/tempCell(Clone)/btnBoard");
            Click(select + "btnDistrict");
            Assert.Equal("【临时】", Text(select + "scrollSelect/content/tempCell(Clone)#2/textTemporary"));
            Click(select + "scrollSelect/content/tempCell(Clone)#2/btnBoard");
            Assert.Equal("后山竹林·20里", Text(select + "textDistrictName"));
            Click(select + "btnStartExploation");
            Assert.Equal("青莲后山·后山竹林·20里", Text(Map + "textHeadTip"));
            // Starting from the temporary point removes it from the region's unlocked points.
            Assert.False(CampKept());
        }
    }
}

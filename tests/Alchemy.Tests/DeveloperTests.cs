/*
 * Checks the developer shortcuts. Holding P in the alchemy view opens a panel that adds items to
 * the bag from a typed ID, quality and count. Holding O makes the exploration system check its
 * unlock tables again.
 */
using UnityEngine;
using Xunit;

namespace Alchemy.Tests
{
    public class DeveloperTests : Scene
    {
        const string Dev = "ViewManager/alchemyView/loopMapSelectView/developerItemView/";

        [Fact]
        public void HoldingPOnRecipesGeneratesTheAskedItemsIntoTheBag()
        {
            NewGame();
            EndExploration();
            Click("ViewManager/adventurerView/btnExit");
            Click("ViewManager/beginView/btnAlchemy");
            // The developer panel stays hidden until P has been held for 0.1 s.
            Assert.False(Find(Dev).activeSelf);
            Engine.HoldKey(KeyCode.P, 0.1f);
            Engine.Type(Find(Dev + "inputID"), "1003");
            Engine.Type(Find(Dev + "inputQuality"), "40");
            Engine.Type(Find(Dev + "inputCount"), "3");
            var bag = ItemSystem.Instance.GetBagList();
            int before = bag.Count;
            Click(Dev + "btnGenerate");
            Assert.Equal(before + 3, bag.Count);
            // The generated items are appended at the end of the bag list, so the last three must
            // each be 1003 at quality 40.
            Assert.All(bag.GetRange(before, 3), item => Assert.True(item.itemID == 1003 && item.quality == 40));

            // Only the ID changes here, so quality and count keep their earlier values. The
            // unknown ID 9999 must add nothing.
            Engine.Type(Find(Dev + "inputID"), "9999");
            Click(Dev + "btnGenerate");
            Assert.Equal(before + 3, bag.Count);
        }

        [Fact]
        public void HoldingOChecksTheUnlockTablesAgain()
        {
            NewGame();
            // Clears every start point, so the two regions the count expects can only come from O
            // re-reading the unlock tables.
            ExplorationSystem.Instance.ClearStartPoint();
            Engine.HoldKey(KeyCode.O, 0.1f);
            Assert.Equal(2, ExplorationSystem.Instance.UnlockDistrictDict.Count);
        }
    }
}

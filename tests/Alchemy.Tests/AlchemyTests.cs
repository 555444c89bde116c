/*
 * Drives the alchemy screens only through UI clicks on scene paths, then checks the shown texts,
 * grade colours and the bag list held by ItemSystem. Each test seeds the bag with Made items and
 * calls Open to pick a recipe cell and make or improve. It then fills the base slots with Choose,
 * moves to the loop board with Next, and feeds loops with ClickLoop followed by Choose. The
 * helpers must run in that order, because each one clicks buttons that only the previous step
 * brings up. Mix, exit and improve flows then check what lands in or returns to the bag and which
 * progress keys are written.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Alchemy.Tests
{
    /// <summary>Recipe select, base materials, loops, mix and improve, from the begin view's
    /// btnAlchemy. Bag items are made with a fixed quality (so a fixed element count: quality 20 gives
    /// one element, 45 three, 50 four) and no random properties.</summary>
    public class AlchemyTests : Scene
    {
        /// <summary>
        /// Every alchemy view path starts from A. Loop and Grade name the first clone of a
        /// template, and callers append "#2", "#3" to reach later clones of the same template.
        /// </summary>
        const string A = "ViewManager/alchemyView/";
        const string Loop = A + "alchemyLoopView/rootLoop/tempLoop(Clone)";
        const string Grade = A + "alchemyLoopView/bgEffectGrade/rootEffectGrade/tempEffectGrade(Clone)";
        /// <summary>
        /// Tests tell whether a grade line has been reached by comparing its Text colour against
        /// this value, since no flag is read.
        /// </summary>
        static readonly Color Reached = new Color32(77, 77, 77, 255);

        /// <summary>
        /// Clears whatever properties InitNewItem gave the item and adds only the listed ones, each
        /// at level 1, so a test controls every property a mix can see. For example, Made(1001, 20)
        /// gives a quality-20 item with no properties at all.
        /// </summary>
        static Item Made(int id, int quality, params ItemPropertyEnum[] properties)
        {
            var item = ItemSystem.Instance.InitNewItem(id, quality);
            item.properties.Clear();
            foreach (var type in properties) item.AddProperty(new Item.Property { type = type, level = 1 });
            return item;
        }

        /// <summary>
        /// Reads ItemSystem's list on every access, so asserts see the changes that clicks have
        /// made since the last read.
        /// </summary>
        static List<Item> Bag => ItemSystem.Instance.GetBagList();

        /// <summary>Fills the bag, opens the recipe screen and makes (or improves) the map in the
        /// given cell of the first tab.</summary>
        static void Open(string mapCell, bool improve, params Item[] bag)
        {
            // The list is new but its items are the same instances the caller passed, which lets a
            // test later check that exactly those objects came back to the bag.
            ItemSystem.Instance.SetBagList(new List<Item>(bag));
            Click("ViewManager/beginView/btnAlchemy");
            Click(A + "loopMapSelectView/scrollMapSelect/content/" + mapCell + "/btnClickBoard");
            Click(A + "loopMapSelectView/" + (improve ? "btnImprove" : "btnMake"));
            // Runs after the make or improve click and before any Choose, so the following clicks
            // land on the bag and slot views.
            CloseConversation();
        }

        /// <summary>
        /// Cells are named from 1, as in "tempItem (1)", and the default takes the first fitting
        /// item listed. The select click places that item in whichever slot or loop is currently
        /// chosen.
        /// </summary>
        static void Choose(int cell = 1)
        {
            Click(A + $"bagView/rootItem/tempItem ({cell})");
            Click(A + "bagView/btnSelect");
        }

        /// <summary>
        /// After confirming the base materials, one second of engine time lets the loop board build
        /// before any ClickLoop.
        /// </summary>
        static void Next()
        {
            Click(A + "alchemyLoopView/baseMaterialView/btnNext");
            CloseConversation();
            Engine.Run(1);
        }

        /// <summary>
        /// An empty suffix picks the first loop, and "#2" or "#3" pick later ones. The one-second
        /// run lets the grade list and the bag view refresh.
        /// </summary>
        static void ClickLoop(string suffix)
        {
            Click(Loop + suffix + "/btnClickBoard");
            Engine.Run(1);
        }

        /// <summary>
        /// Returns false both for a path that isn't found and for an inactive object, so a false
        /// assert can't tell missing from hidden.
        /// </summary>
        static bool Shown(string path) => Engine.Find(path) is GameObject go && go.activeInHierarchy;

        static string ResultName => Text(A + "alchemyLoopView/alchemyLoopResultView/textName");

        /// <summary>New game, out of the first exploration and back to the begin view.</summary>
        static void AfterFirstExploration()
        {
            // After one finished exploration the begin view shows the improve button, which the
            // first test relies on.
            NewGame();
            EndExploration();
            Click("ViewManager/adventurerView/btnExit");
        }

        [Fact]
        public void RecipeScreenListsUnlockedMapsByTabAndImproveOnlyAfterRookie()
        {
            Click("ViewManager/beginView/btnAlchemy");
            const string Maps = A + "loopMapSelectView/scrollMapSelect/content/";
            // Before any exploration the first tab lists exactly three maps, and tab 2 narrows the
            // list to the one in its category.
            Assert.Equal(new[] { "青锋剑", "行军丹", "青布法衣" }, new[] { Text(Maps + "tempMap(Clone)/textName"), Text(Maps + "tempMap(Clone)#2/textName"), Text(Maps + "tempMap(Clone)#3/textName") });
            Assert.False(Shown(Maps + "tempMap(Clone)#4"));
            Assert.False(Shown(A + "loopMapSelectView/btnImprove"));
            Click(A + "loopMapSelectView/rootTab/2");
            Assert.Equal("行军丹", Text(Maps + "tempMap(Clone)/textName"));
            Assert.False(Shown(Maps + "tempMap(Clone)#2"));

            // Exit returns to the begin view, so that AfterFirstExploration and the later button
            // click start from there.
            Click(A + "loopMapSelectView/btnExit");
            AfterFirstExploration();
            Click("ViewManager/beginView/btnAlchemy");
            Assert.True(Shown(A + "loopMapSelectView/btnImprove"));
        }

        [Fact]
        public void BaseSlotsShowOnlyFittingItemsAndFillInTurn()
        {
            // Only the two 1001 items fit the base slot's limit, so two cells show and the third
            // stays hidden with the 1009 item filtered out.
            Open("tempMap(Clone)", false, Made(1009, 20), Made(1001, 20), Made(1001, 20));
            Assert.Equal("材料 矿物", Text(A + "bagView/rootInputLimit/textInput"));
            Assert.Equal("赤铁矿", Text(A + "bagView/rootItem/tempItem (1)/textName"));
            Assert.Equal("赤铁矿", Text(A + "bagView/rootItem/tempItem (2)/textName"));
            Assert.False(Shown(A + "bagView/rootItem/tempItem (3)"));

            // Slots fill in turn: after one pick, the first slot shows the item and the second is
            // marked selected, and Next stays hidden until both are filled.
            Choose();
            const string Slots = A + "alchemyLoopView/baseMaterialView/rootMaterial/tempMaterial(Clone)";
            Assert.Equal("铁", Text(Slots + "/tempItem/textIcon"));
            Assert.True(Shown(Slots + "#2/bgSelect"));
            Assert.False(Shown(A + "alchemyLoopView/baseMaterialView/btnNext"));
            Choose();
            // Both ores leave the bag once placed, leaving only the 1009 item.
            Assert.Single(Bag);
            Next();
            Assert.True(Shown(Loop + "/btnClickBoard"));
            Assert.False(Shown(A + "alchemyLoopView/baseMaterialView"));
        }

        [Fact]
        public void LoopInputRaisesGradeUnlocksLinkedLoopAndRebuildsResult()
        {
            // The first two ores fill the base slots, while the third ore and the 1009 item remain
            // for loop input.
            Open("tempMap(Clone)", false, Made(1001, 20), Made(1001, 20), Made(1001, 20), Made(1009, 20));
            Choose(); Choose(); Next();
            ClickLoop("");
            Assert.Equal("原材料 矿物/调味", Text(A + "bagView/rootInputLimit/textInput"));
            // Under the loop's own limit, only one of the two remaining items is listed.
            Assert.False(Shown(A + "bagView/rootItem/tempItem (2)"));
            Assert.Equal("红莲火等级+1", Text(Grade + "#2/textEffect02"));

            Choose();
            // One fire element reaches the first grade (quality +5) only: (20 + 2) + 5.
            Assert.Equal(Reached, Find(Grade + "/textEffect02").GetComponent<Text>().color);
            Assert.NotEqual(Reached, Find(Grade + "#2/textEffect02").GetComponent<Text>().color);
            Assert.Equal("27", Text(A + "alchemyLoopView/alchemyLoopResultView/textQuality"));
            // After the input, loop #2's unlock table is hidden while loop #3's is shown.
            Assert.False(Shown(Loop + "#2/rootUnlockTable"));
            Assert.True(Shown(Loop + "#3/rootUnlockTable"));

            // Choosing loop #3 in this state offers no select button, so that loop takes no input.
            ClickLoop("#3");
            Assert.False(Shown(A + "bagView/btnSelect"));
        }

        [Fact]
        public void LoopSelectedRightAfterClearingKeepsItsGradesShown()
        {
            Open("tempMap(Clone)", false, Made(1001, 20), Made(1001, 20));
            Choose(); Choose(); Next();
            ClickLoop("");
            // Clicking the drag board clears the chosen loop; choosing loop #3 right after that
            // must still display its grade lines.
            Click(A + "alchemyLoopView/imgDragboard");
            ClickLoop("#3");
            Assert.True(Shown(Grade + "/textEffect02"));
        }

        [Fact]
        public void ResultChangeOfHighestPriorityWinsAndGradeTooltipShows()
        {
            // The two quality-20 ores take the base slots, and the quality-45 items are left for
            // the loops at three elements each.
            Open("tempMap(Clone)", false, Made(1001, 20), Made(1001, 20), Made(1001, 45), Made(1009, 45), Made(1001, 45));
            Choose(); Choose(); Next();
            ClickLoop("");
            Choose();
            Click(Grade + "#2/textEffect02");
            // The tooltip must match the description of the second effect grade of the first loop
            // of the recipe keyed 1 in loopMapDicts.
            Assert.Equal(AlchemySystem.Instance.loopMapDicts[1].alchemyLoops[0].effectGrades[1].GetDescription(), Text("ViewManager/tipView/rootTipA/textTipA"));
            ClickLoop("#3");
            Choose();
            // The result name follows the change of highest priority among reached grades: loop
            // #3's input gives 寒锋剑, and further input into the first loop then gives 赤霄剑.
            Assert.Equal("寒锋剑", ResultName);
            ClickLoop("");
            Choose();
            Assert.Equal("赤霄剑", ResultName);
        }

        [Fact]
        public void MixPutsResultInBagWithTagsAndProgressKey()
        {
            // This recipe takes one base item, so one 1009 item goes to the base slot and the
            // other into the first loop.
            Open("tempMap(Clone)#2", false, Made(1009, 20), Made(1009, 20));
            Choose(); Next();
            ClickLoop("");
            Choose();
            Click(A + "alchemyLoopView/btnMix");
            // With nothing to choose between, mixing skips the select view and shows the detail
            // view directly.
            Assert.False(Shown(A + "rootMix/alchemyMixSelectView"));
            Assert.Equal("行军丹", Text(A + "rootMix/itemDetailView/textName"));
            var made = Assert.Single(Bag);
            // The tag list is compared in full and in this order, so any extra or reordered tag
            // fails the test.
            Assert.Equal(new[] { Item.TagEnum.Supply, Item.TagEnum.FinishedProduct, Item.TagEnum.ClothElse, Item.TagEnum.Total }, made.tags);
            // Making the item writes the string "True" under an unlock key built from the made
            // item's id.
            Assert.Equal("True", GameProgressSystem.Instance.GameProgressDict["ItemUnlock3001"]);
            // Closing the detail returns to recipe select, where the make button shows again.
            Click(A + "rootMix/btnDetailBG");
            Assert.False(Shown(A + "rootMix"));
            Assert.True(Shown(A + "loopMapSelectView/btnMake"));
        }

        [Fact]
        public void MixOfAHalfProductTagsItHalfFinished()
        {
            Open("tempMap(Clone)#4", false, Made(1006, 20), Made(1001, 20));
            Choose(); Next();
            // The mix happens straight after the base materials, with no loop input at all.
            Click(A + "alchemyLoopView/btnMix");
            // The item is looked up by id because the bag may still hold the unused material.
            var made = Bag.Find(item => item.itemID == 4001);
            Assert.Contains(Item.TagEnum.HalfFinishedProduct, made.tags);
            Assert.DoesNotContain(Item.TagEnum.FinishedProduct, made.tags);
        }

        [Fact]
        public void MixWithMoreThanFourPropertiesKeepsTheFourChosen()
        {
            // The two base items carry five properties between them, more than four, so the mix
            // opens the select view.
            Open("tempMap(Clone)", false,
                Made(1001, 20, ItemPropertyEnum.HighQuality, ItemPropertyEnum.Sheild01, ItemPropertyEnum.Health01),
                Made(1001, 20, ItemPropertyEnum.AttackPrimary01, ItemPropertyEnum.AttackFire01));
            Choose(); Choose(); Next();
            Click(A + "alchemyLoopView/btnMix");
            const string Cells = A + "rootMix/alchemyMixSelectView/part02/rootProperty/tempProperty(Clone)";
            // The cells list HighQuality, Sheild01, Health01, AttackPrimary01, AttackFire01 in
            // that order. Clicking #5, #2, #3 and #4 fills the four places, and the last click on
            // the first cell adds nothing once the count reads 4/4. The result keeps the click
            // order: AttackFire01, Sheild01, Health01, AttackPrimary01.
            foreach (var cell in new[] { "#5", "#2", "#3", "#4", "" }) Click(Cells + cell);
            Assert.Equal("特性 4/4", Text(A + "rootMix/alchemyMixSelectView/part02/textPropertyTitle"));
            // The bag stays empty until confirm, because the base items are used and the result
            // isn't added yet.
            Assert.Empty(Bag);
            Click(A + "rootMix/alchemyMixSelectView/btnConfirm");
            var made = Assert.Single(Bag);
            Assert.Equal(new[] { ItemPropertyEnum.AttackFire01, ItemPropertyEnum.Sheild01, ItemPropertyEnum.Health01, ItemPropertyEnum.AttackPrimary01 },
                made.properties.ConvertAll(p => p.type));
            Assert.False(Shown(A + "rootMix/alchemyMixSelectView"));
            Assert.Equal("青锋剑", Text(A + "rootMix/itemDetailView/textName"));
        }

        [Fact]
        public void MixWithMoreThanFourSkillsAndEffectsKeepsTheFourChosen()
        {
            // The first 1009 item, carrying Sheild01, goes to the base slot. The second goes to
            // loop 1, and both 1007 items go to loop 2, giving more than four skills and effects
            // to choose from.
            Open("tempMap(Clone)#2", false, Made(1009, 20, ItemPropertyEnum.Sheild01), Made(1009, 20), Made(1007, 50), Made(1007, 50));
            Choose(); Next();
            ClickLoop("");
            Choose();
            ClickLoop("#2");
            Choose(); Choose();
            Click(A + "alchemyLoopView/btnMix");
            const string Cells = A + "rootMix/alchemyMixSelectView/part01/rootSkillAndEffect/tempEffect(Clone)";
            // The fifth cell holds the supply effect, listed after the skills.
            Assert.StartsWith("补给", Find(Cells + "#5").GetComponentInChildren<Text>().text);
            Assert.False(Find(A + "rootMix/alchemyMixSelectView").GetComponent<AlchemyMixSelectView>().rootProperty.GetChild(0).gameObject.activeInHierarchy);
            // The click order keeps the supply effect and three skills, and the first cell is
            // refused once 4/4 is reached.
            foreach (var cell in new[] { "#5", "#2", "#3", "#4", "" }) Click(Cells + cell);
            Assert.Equal("功用 4/4", Text(A + "rootMix/alchemyMixSelectView/part01/textEffectTitle"));
            Assert.Empty(Bag);
            Click(A + "rootMix/alchemyMixSelectView/btnConfirm");
            // Confirm puts two made items in the bag, and both carry the same chosen set.
            Assert.Equal(2, Bag.Count);
            Assert.All(Bag, made =>
            {
                Assert.Equal(new[] { SkillEnum.Skill09_Acupuncture, SkillEnum.Skill10_FireFly, SkillEnum.Skill11_ArmourDissolve }, made.skillDatas.ConvertAll(s => s.skillKey));
                Assert.All(made.skillDatas, s => Assert.Equal("2", s.paramDict["maxTime"]));
                Assert.Equal(ItemEffectEnum.Effect01_Supply, Assert.Single(made.effectDatas).type);
            });
        }

        [Fact]
        public void ImproveRestoresTheBaseItemsGradesAndExitGivesEverythingBack()
        {
            // Improve is only offered after the first exploration, so this runs before anything
            // else.
            AfterFirstExploration();
            Open("tempMap(Clone)", false, Made(1001, 20), Made(1001, 20), Made(1001, 45), Made(1009, 45));
            Choose(); Choose(); Next();
            ClickLoop(""); Choose();
            ClickLoop("#3"); Choose();
            Click(A + "alchemyLoopView/btnMix");
            Click(A + "rootMix/btnDetailBG");
            var sword = Assert.Single(Bag);
            // The sword made from these inputs has id 2002, and it becomes the rework item below.
            Assert.Equal(2002, sword.itemID);

            Click(A + "loopMapSelectView/btnExit");
            // The sword sits in the second place, and it is the only item that fits the rework
            // limit, so cell 2 of the filtered list stays hidden.
            var bag = new[] { Made(1001, 20), sword, Made(1001, 20), Made(1001, 50) };
            Open("tempMap(Clone)", true, bag);
            Assert.Equal("重铸品 青锋剑/寒锋剑/赤霄剑", Text(A + "bagView/rootInputLimit/textInput"));
            Assert.False(Shown(A + "bagView/rootItem/tempItem (2)"));
            // Placing the sword restores the result it was made as, before any loop input.
            Choose();
            Assert.Equal("寒锋剑", ResultName);
            Choose(); Choose(); Next();
            ClickLoop("");
            // Grades recorded on the sword count as already reached when its loop opens.
            Assert.Equal(Reached, Find(Grade + "#2/textEffect02").GetComponent<Text>().color);
            // Four more fire elements on top of the two recorded grades reach the third and fourth.
            Choose();
            Assert.Equal("赤霄剑", ResultName);

            Click(A + "alchemyLoopView/btnExit");
            // Exiting gives every placed item back, so the same four instances are in the bag
            // again.
            Assert.Equal(4, Bag.Count);
            Assert.All(bag, item => Assert.Contains(item, Bag));

            // A material placed before the rework item gives a plain result: (20 + 2) / 1.
            Click(A + "loopMapSelectView/btnImprove");
            // The first base slot is chosen and filled with the second listed item, ahead of the
            // rework item.
            Click(A + "alchemyLoopView/baseMaterialView/rootMaterial/tempMaterial(Clone)/btn");
            Choose(2);
            Assert.Equal("22", Text(A + "alchemyLoopView/alchemyLoopResultView/textQuality"));
        }

        [Fact]
        public void RecordCountsOnlyTheInputsOfItsOwnRecipe()
        {
            // Each round uses one 1009 item as its base and one as its loop input, so two rounds
            // consume all four.
            Open("tempMap(Clone)#2", false, Made(1009, 20), Made(1009, 20), Made(1009, 20), Made(1009, 20));
            for (int i = 0; i < 2; i++)
            {
                // After the first round, closing the detail returns to recipe select, so the make
                // button must be clicked again.
                if (i > 0) Click(A + "loopMapSelectView/btnMake");
                Choose(); Next();
                ClickLoop("");
                Choose();
                Click(A + "alchemyLoopView/btnMix");
                Click(A + "rootMix/btnDetailBG");
            }
            // Each made item records only its own two inputs, not the four the bag held in total.
            Assert.All(Bag, item => Assert.Equal(2, item.alchemyRecord.inputCount));
        }
    }
}

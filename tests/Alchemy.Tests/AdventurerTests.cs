/*
 * xUnit tests that play the adventurer view through the scene's UI paths and then check both the
 * texts shown and the state held by ExplorationSystem, ItemSystem and BattleSystem. Each test
 * starts a new game, and most also leave the first exploration to reach the view. The tests click
 * buttons and drag cells by hierarchy path. Items come into the bag straight through ItemSystem,
 * not through play, so each test knows exactly which item objects to look for. The cases cover
 * equipping, swapping, unequipping, bag filtering by slot, formation drag and drop, and auto-skill
 * tables with their priorities.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Alchemy.BattleSystem;

namespace Alchemy.Tests
{
    public class AdventurerTests : Scene
    {
        const string View = "ViewManager/adventurerView/";
        /// <summary>
        /// The first member's third slot: the asserts read this same slot as GetTeamEquip(0, 2),
        /// with zero-based indexes.
        /// </summary>
        const string Slot3 = View + "rootTeam/rootCharactor (1)/rootItem/rootEquip (3)/";
        const string Bag = View + "rootBag/bagView/";
        const string Info = View + "rootDetail/teamMemberInfoView/";
        const string Auto = View + "autoSkillSettingView/";

        /// <summary>New game, then leaving the first exploration lands on the adventurer view.</summary>
        void OpenAdventurerView()
        {
            NewGame();
            EndExploration();
        }

        /// <summary>
        /// Returns the exact object put in the bag, so tests can follow it with Assert.Same and
        /// Contains.
        /// </summary>
        static Item AddToBag(int itemID)
        {
            var item = ItemSystem.Instance.InitNewItem(itemID, 50);
            ItemSystem.Instance.BagAddItems(item);
            return item;
        }

        /// <summary>
        /// tempItem (1) is the first listed cell: after PickFromBag(1), the first item added is the
        /// one equipped.
        /// </summary>
        static void PickFromBag(int index)
        {
            Click(Bag + $"rootItem/tempItem ({index})");
            Click(Bag + "btnSelect");
        }

        /// <summary>
        /// Counts only cells with activeSelf set, so cells hidden in the list don't count.
        /// </summary>
        static int Listed() => Find(Bag + "rootItem").transform.Cast<Transform>().Count(cell => cell.gameObject.activeSelf);

        [Fact]
        public void EquipShowsInSlotAndMemberInfoAndChangeReturnsTheOldItem()
        {
            OpenAdventurerView();
            // Two identical 2101 items, so that the later change can swap one for the other and
            // show that the old one goes back.
            var first = AddToBag(2101);
            var second = AddToBag(2101);
            // The slot starts empty, so clicking its board goes straight to the bag.
            Click(Slot3 + "btnClickBoard");
            PickFromBag(1);
            Assert.Equal("衣", Text(Slot3 + "tempItem/textIcon"));
            Assert.False(Find(Slot3 + "sprAdd").activeSelf);
            Assert.Same(first, ExplorationSystem.Instance.GetTeamEquip(0, 2));
            Assert.DoesNotContain(first, ItemSystem.Instance.GetBagList());

            Click(View + "rootTeam/rootCharactor (1)/btnDetail");
            // 135 is the 100 this member shows once the slot is emptied in the next test, plus the
            // 35 the item's detail lists further down.
            Assert.Equal("135", Text(Info + "rootAttrs/1/textValue"));
            Assert.Equal("15", Text(Info + "rootAttrs/5/textValue"));
            Click(Info + "scrollSkill/content/tempSkill(Clone)/btnClick");
            Assert.Equal("普通攻击", Text(Info + "rootSkillInfo/textSkillTitle"));
            Click(View + "rootDetail/btnDetailBG");
            // Opening the second member's detail without picking a skill shows no description, so
            // the skill picked for the first member is not left showing.
            Click(View + "rootTeam/rootCharactor (2)/btnDetail");
            Assert.False(Find(Info + "rootSkillInfo/textSkillDes").activeInHierarchy);
            Click(View + "rootDetail/btnDetailBG");

            Click(Slot3 + "btnClickBoard");
            Click(View + "rootMenu/rootEquipMenu/btnEquipDetail");
            Assert.Equal("青布法衣", Text(View + "rootEquipDetail/itemDetailView/textName"));
            Assert.Equal("35", Text(View + "rootEquipDetail/itemDetailView/rootResultAttr/0/textNum"));
            Click(View + "rootEquipDetail/btnEquipDetailBG");
            Click(Slot3 + "btnClickBoard");
            Click(View + "rootMenu/rootEquipMenu/btnEquipChange");
            // The first item has left the bag, so cell 1 now holds the second copy; changing puts
            // the first back in the bag.
            PickFromBag(1);
            Assert.Same(second, ExplorationSystem.Instance.GetTeamEquip(0, 2));
            Assert.Contains(first, ItemSystem.Instance.GetBagList());
            Assert.DoesNotContain(second, ItemSystem.Instance.GetBagList());
        }

        [Fact]
        public void NoItemUnequipsAndEachSlotKindListsOnlyItsItems()
        {
            OpenAdventurerView();
            var cloth = AddToBag(2101);
            AddToBag(3001);
            // Slot (6) lists only 3001, although the bag holds two items, and slot (1) lists
            // neither of them; each bag closes with its background button before the next slot
            // opens.
            Click(View + "rootTeam/rootCharactor (1)/rootItem/rootEquip (6)/btnClickBoard");
            Assert.Equal("行军丹", Text(Bag + "rootItem/tempItem (1)/textName"));
            Assert.Equal(1, Listed());
            Click(View + "rootBag/btnBagBG");
            Click(View + "rootTeam/rootCharactor (1)/rootItem/rootEquip (1)/btnClickBoard");
            Assert.Equal(0, Listed());
            Click(View + "rootBag/btnBagBG");

            Click(Slot3 + "btnClickBoard");
            PickFromBag(1);
            Click(Slot3 + "btnClickBoard");
            Click(View + "rootMenu/rootEquipMenu/btnEquipChange");
            // btnNoItem empties the slot: the item goes back to the bag, the add icon returns and
            // attribute 1 falls back to 100.
            Click(Bag + "btnNoItem");
            Assert.Null(ExplorationSystem.Instance.GetTeamEquip(0, 2));
            Assert.False(Find(Slot3 + "tempItem").activeSelf);
            Assert.True(Find(Slot3 + "sprAdd").activeSelf);
            Assert.Contains(cloth, ItemSystem.Instance.GetBagList());
            Click(View + "rootTeam/rootCharactor (1)/btnDetail");
            Assert.Equal("100", Text(Info + "rootAttrs/1/textValue"));
        }

        [Fact]
        public void FormationDragMovesToAnEmptyCellAndSwapsWithAnother()
        {
            OpenAdventurerView();
            Click(View + "btnFormation");
            const string grid = View + "adventurerFormationView/rootGrid/";
            // Cell 2's character moves into empty cell 7, leaving 2 empty; cells 1 and 3 both hold
            // characters, so the second drag swaps them.
            Engine.Drag(Find(grid + "2"), Find(grid + "7"));
            Engine.Drag(Find(grid + "1"), Find(grid + "3"));
            Assert.Equal("林青", Text(grid + "7/rootCharacter/textCharacter"));
            Assert.False(Find(grid + "2/rootCharacter").activeSelf);
            Assert.Equal("石坚", Text(grid + "1/rootCharacter/textCharacter"));
            Assert.Equal("苏瑶", Text(grid + "3/rootCharacter/textCharacter"));
            Assert.Equal(new[] { new Vector2Int(3, 2), new Vector2Int(4, 3), new Vector2Int(2, 3) }, ExplorationSystem.Instance.AdventurersFormation);
            // The default positions table keeps (3, 3) for the first adventurer, so moving members
            // changes only AdventurersFormation.
            Assert.Equal(new Vector2Int(3, 3), ExplorationSystem.defaultAdventurerPos[0]);
        }

        [Fact]
        public void AutoSkillAddPriorityReorderRemoveAndSwitch()
        {
            OpenAdventurerView();
            Click(View + "btnAutoSkillSetting");
            // This row edits the table of the adventurer at index 1, the one read just below.
            const string row = Auto + "rootAutoSkill/3/";
            const string select = Auto + "rootSelect/";
            var table = BattleSystem.Instance.adventurersAutoSkillTables[ExplorationSystem.Instance.GetAdventurer(1)];
            Click(row + "btnAdd");
            Assert.Equal("水愈", Text(select + "scrollAutoSkillSelect/content/tempSkill(Clone)#2/textName"));
            Click(select + "scrollAutoSkillSelect/content/tempSkill(Clone)#2/btn");
            Click(row + "btnAdd");
            Click(select + "scrollAutoSkillSelect/content/tempSkill(Clone)#2/btn");
            // After two adds the table holds exactly two entries, with 水愈 after the 攻击 the member
            // already had.
            Assert.Equal(new[] { "攻击", "水愈" }, table.Select(s => s.GetShortName()));
            Assert.Equal("水愈", Text(row + "root/tempAutoSkill(Clone)#2/textName"));
            var heal = table[1];
            // A newly added skill gets Positive; priority option 0 then turns it into Mandatory.
            Assert.Equal(SkillPriorityEnum.Positive, BattleSystem.Instance.skillPriorityDict[heal]);
            Click(row + "root/tempAutoSkill(Clone)#2/btn");
            Click(select + "rootPrioritySelecting/0");
            Assert.Equal(SkillPriorityEnum.Mandatory, BattleSystem.Instance.skillPriorityDict[heal]);

            // Dropping the first entry onto the second swaps them, so heal moves to index 0 and
            // its name moves to the first row cell.
            Engine.Drag(Find(row + "root/tempAutoSkill(Clone)/btn"), Find(row + "root/tempAutoSkill(Clone)#2/btn"));
            Assert.Same(heal, table[0]);
            Assert.Equal("水愈", Text(row + "root/tempAutoSkill(Clone)/textName"));
            Click(row + "root/tempAutoSkill(Clone)/btn");
            // Priority option 3 removes the skill from the table, drops its priority entry and
            // hides its row cell.
            Click(select + "rootPrioritySelecting/3");
            Assert.Equal(new[] { "攻击" }, table.Select(s => s.GetShortName()));
            Assert.False(BattleSystem.Instance.skillPriorityDict.ContainsKey(heal));
            Assert.False(Find(row + "root/tempAutoSkill(Clone)").activeSelf);

            // btnSwitch toggles autoReleaseSkill, and its label shows 控 while the toggle is on and
            // 挂 once it is off again.
            Click(Auto + "btnSwitch");
            Assert.True(BattleSystem.Instance.autoReleaseSkill);
            Assert.Equal("控", Text(Auto + "btnSwitch/textBtn"));
            Click(Auto + "btnSwitch");
            Assert.Equal("挂", Text(Auto + "btnSwitch/textBtn"));
        }

        [Fact]
        public void ExplorationEndAndEquipChangesKeepAutoSkillsAndPrioritiesAndDropTakenOffOnes()
        {
            // Priorities are set before EndExploration, so the asserts at the end show they
            // survive leaving the exploration as well as the later equipment change.
            NewGame();
            var su = ExplorationSystem.Instance.GetAdventurer(1);
            var table = BattleSystem.Instance.adventurersAutoSkillTables[su];
            BattleSystem.Instance.AddAutoSkill(su, su.skillList.Single(s => s.GetShortName() == "水愈"));
            BattleSystem.Instance.ChangePriority(table[0], SkillPriorityEnum.Passive);
            BattleSystem.Instance.ChangePriority(table[1], SkillPriorityEnum.Mandatory);
            EndExploration();
            // The second member's slot belongs to the adventurer at index 1, su, whose table is
            // checked.
            const string slot = View + "rootTeam/rootCharactor (2)/rootItem/rootEquip (3)/";
            // Adding Skill03_RedLotus to the item's skillDatas means that equipping it adds that
            // skill to su.skillList, where the Single lookup below finds it.
            AddToBag(2101).skillDatas.Add(new SkillData { skillKey = SkillEnum.Skill03_RedLotus, level = 1 });
            Click(slot + "btnClickBoard");
            PickFromBag(1);
            BattleSystem.Instance.AddAutoSkill(su, su.skillList.Single(s => s.skillKey == SkillEnum.Skill03_RedLotus));
            Assert.Equal(3, table.Count);

            Click(slot + "btnClickBoard");
            Click(View + "rootMenu/rootEquipMenu/btnEquipChange");
            // Taking the item off drops Skill03_RedLotus from the table, while the two older
            // skills keep their order and their Passive and Mandatory priorities.
            Click(Bag + "btnNoItem");
            Assert.Equal(new[] { "攻击", "水愈" }, table.Select(s => s.GetShortName()));
            Assert.All(table, skill => Assert.Contains(skill, su.skillList));
            Assert.Equal(new[] { SkillPriorityEnum.Passive, SkillPriorityEnum.Mandatory }, table.Select(s => BattleSystem.Instance.skillPriorityDict[s]));
        }
    }
}

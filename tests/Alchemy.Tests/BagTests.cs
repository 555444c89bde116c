/*
 * Checks the total bag view opened from the begin view: filtering by tag tab, discarding chosen
 * items, and the detail and skill tooltip for a clicked item. The constructor builds four
 * quality-60 items, each given one tag, sets them as ItemSystem's bag and opens the view, so every
 * test starts from the same bag on the first tab. Shown reads the names of the switched-on cells
 * under rootItem in hierarchy order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Alchemy.Tests
{
    public class BagTests : Scene
    {
        const string Bag = "ViewManager/totalBagView/bagView/";
        const string Detail = "ViewManager/totalBagView/itemDetailView/";

        /// <summary>
        /// Kept as fields so asserts can compare the bag list against these exact instances.
        /// </summary>
        readonly Item ore, iron, sword, bamboo;

        /// <summary>A bag of items of several tags, opened from the begin view.</summary>
        public BagTests()
        {
            ore = NewItem(1001, Item.TagEnum.Material);
            iron = NewItem(4001, Item.TagEnum.HalfFinishedProduct);
            sword = NewItem(2001, Item.TagEnum.FinishedProduct);
            bamboo = NewItem(1007, Item.TagEnum.Material);
            ItemSystem.Instance.SetBagList(new List<Item> { ore, iron, sword, bamboo });
            Click("ViewManager/beginView/btnBag");
        }

        static Item NewItem(int id, Item.TagEnum tag)
        {
            // Quality 60 is the value the detail test expects to see in textQuality.
            var item = ItemSystem.Instance.InitNewItem(id, 60);
            item.AddTag(tag);
            return item;
        }

        /// <summary>The names on the item cells the bag shows.</summary>
        static IEnumerable<string> Shown() =>
            Find(Bag + "rootItem").transform.Cast<Transform>().Where(cell => cell.gameObject.activeSelf)
                .Select(cell => cell.Find("textName").GetComponent<UnityEngine.UI.Text>().text);

        [Fact]
        public void TabsFilterTheItemsByTag()
        {
            // The first tab lists all four items in bag order, and tabs 2 to 4 each narrow the
            // list to one tag.
            Assert.Equal(new[] { "赤铁矿", "精铁", "青锋剑", "青竹" }, Shown());
            Click(Bag + "rootSortTag/tempSortTag (2)");
            Assert.Equal(new[] { "赤铁矿", "青竹" }, Shown());
            Click(Bag + "rootSortTag/tempSortTag (3)");
            Assert.Equal(new[] { "精铁" }, Shown());
            Click(Bag + "rootSortTag/tempSortTag (4)");
            Assert.Equal(new[] { "青锋剑" }, Shown());
        }

        [Fact]
        public void DiscardRemovesTheChosenItemsOfTheShownTabOnly()
        {
            // With nothing chosen, discarding removes nothing.
            Click(Bag + "rootExtraButton/Delt");
            Assert.Equal(4, ItemSystem.Instance.GetBagList().Count);
            Click(Bag + "rootSortTag/tempSortTag (2)");
            // On the material tab, cell 2 is bamboo, and discarding it also closes the detail
            // view.
            Click(Bag + "rootItem/tempItem (2)");
            Click(Bag + "rootExtraButton/Delt");
            Assert.Equal(new[] { ore, iron, sword }, ItemSystem.Instance.GetBagList());
            Assert.Equal(new[] { "赤铁矿" }, Shown());
            Assert.False(Find(Detail).activeSelf);
            Click(Bag + "rootSortTag/tempSortTag (1)");
            // Back on the first tab, cells 1 and 3 are the ore and the sword, so only iron
            // remains.
            Click(Bag + "rootItem/tempItem (1)");
            Click(Bag + "rootItem/tempItem (3)");
            Click(Bag + "rootExtraButton/Delt");
            Assert.Equal(new[] { iron }, ItemSystem.Instance.GetBagList());
        }

        [Fact]
        public void ClickingAnItemShowsItsDetailAndASkillCellItsTooltip()
        {
            // Replaces the sword's properties with one HighQuality at level 2, which the detail
            // shows in cell 0.
            sword.properties = new List<Item.Property> { new Item.Property { type = ItemPropertyEnum.HighQuality, level = 2 } };
            sword.AddSkillDataFromEffectGrade(new SkillData { skillKey = SkillEnum.Skill03_RedLotus });
            Click(Bag + "rootItem/tempItem (3)");
            Assert.Equal("青锋剑", Text(Detail + "textName"));
            Assert.Equal(ItemSystem.Instance.GetItemConfig(2001).description, Text(Detail + "textDescrip"));
            Assert.Equal("60", Text(Detail + "textQuality"));
            Assert.Equal("精品二", Text(Detail + "rootProperty/0"));
            Assert.Equal("法宝", Text(Detail + "rootTags/0"));
            Assert.False(Find(Detail + "rootTags/1").activeSelf);
            Assert.Equal("攻击力", Text(Detail + "rootResultAttr/0/textName"));
            Assert.Equal("红莲火一", Text(Detail + "rootSkill/tempSkill(Clone)"));

            // The skill cell's tooltip must match the description of the sword's first skill, and
            // clicking the background hides it.
            Click(Detail + "rootSkill/tempSkill(Clone)");
            Assert.Equal(sword.skillDatas[0].GetDescription(), Text("ViewManager/tipView/rootTipA/textTipA"));
            Click("ViewManager/tipView/btnClickBg");
            Assert.False(Find("ViewManager/tipView/rootTipA").activeSelf);
        }
    }
}

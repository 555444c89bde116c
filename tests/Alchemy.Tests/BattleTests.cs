using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Alchemy.Tests
{
    /// <summary>J12 battle and J14 character inspection, from the exploration's first monster
    /// (a wolf at 10 li of district 106).</summary>
    public class BattleTests : Scene
    {
        const string View = "BattleSystem/battleSceneView";
        const string Map = "ViewManager/explorationMapView";
        static BattleSystem Battle => BattleSystem.Instance;
        static CharacterComponent Wolf => Battle.battleData.groupB[0];
        static CharacterComponent Member(string name) => Battle.battleData.groupA.Find(c => c.charName == name);

        /// <summary>Walks until the exploration meets the wolf; 林青, the fastest, is then to act.</summary>
        static void MeetWolf()
        {
            for (int i = 0; i < 100 && !Find(View).activeInHierarchy; i++) Engine.Run(0.1f);
            Assert.True(Find(View).activeInHierarchy);
        }

        static void RunUntilBattleEnds()
        {
            for (int i = 0; i < 120 && Find(View).activeInHierarchy; i++) Engine.Run(0.5f);
            Assert.False(Find(View).activeInHierarchy);
        }

        static void ReleaseSkill(int cell, CharacterComponent target)
        {
            Engine.Drag(Find(View + "/rootSkillFrame/rootSkills/" + cell + "/btn"), target.GetEntity().gameObject);
            Engine.Run(0.5f);
        }

        /// <summary>The words of every active Text under a path, as the screen shows them.</summary>
        static List<string> Texts(string path)
        {
            var words = new List<string>();
            var open = new Stack<Transform>();
            open.Push(Find(path).transform);
            while (open.Count > 0)
            {
                var t = open.Pop();
                if (!t.gameObject.activeInHierarchy) continue;
                if (t.gameObject.TryGetComponent(out Text text)) words.Add(text.text);
                foreach (Transform child in t) open.Push(child);
            }
            return words;
        }

        [Fact]
        public void AutoFightWinsGivesDropsAndExploresOn()
        {
            NewGame();
            MeetWolf();
            Click(View + "/btnAutoFight");
            RunUntilBattleEnds();
            Assert.Contains(ExplorationSystem.Instance.GetExplorationBag(), item => item.itemID == 1005);
            Assert.Contains("获得 兽皮 X 1", Texts("ViewManager/tipView"));
            string distance = Text(Map + "/textHeadTip");
            Engine.Run(2);
            Assert.NotEqual(distance, Text(Map + "/textHeadTip"));
        }

        [Fact]
        public void ManualReleasesChangeHealthOnHeadBoards()
        {
            NewGame();
            MeetWolf();
            float attack = Member("林青").attribute.attack;
            ReleaseSkill(0, Wolf);
            float wolfHealth = Wolf.attribute.health;
            Assert.InRange(40 - wolfHealth, attack * 0.925f, attack * 1.075f);
            Assert.Contains((int)wolfHealth + "/40", Texts(View + "/rootHeadBoard"));

            Engine.Run(1);
            float heal = Member("苏瑶").attribute.heal;
            var shi = Member("石坚");
            shi.attribute.health = 100;
            ReleaseSkill(1, shi);       // 苏瑶's 水愈
            Assert.InRange(shi.attribute.health - 100, heal * 0.925f, heal * 1.075f);
            Assert.Contains((int)shi.attribute.health + "/160", Texts(View + "/rootHeadBoard"));
        }

        [Fact]
        public void ShieldTakesResistedDamageBeforeHealth()
        {
            NewGame();
            MeetWolf();
            Wolf.attribute.primaryResistance = 50;
            Wolf.attribute.sheild = 100;
            float attack = Member("林青").attribute.attack;
            ReleaseSkill(0, Wolf);
            Assert.Equal(40, Wolf.attribute.health);
            Assert.InRange(100 - Wolf.attribute.sheild, attack * 0.5f * 0.925f, attack * 0.5f * 1.075f);
            Assert.Contains("40/40+" + (int)Wolf.attribute.sheild, Texts(View + "/rootHeadBoard"));
        }

        [Fact]
        public void EscapeEndsExplorationWritesHealthBackAndUsesSupplyOnce()
        {
            NewGame();
            var pill = new Item();
            pill.PraseDataFromConfig(3001);
            var supply = new Item.EffectData { type = ItemEffectEnum.Effect01_Supply, level = 1 };
            supply.paramDict["maxSupply"] = "50";
            pill.effectDatas.Add(supply);
            ExplorationSystem.Instance.PutOnEquip(pill, 0, 4);
            MeetWolf();
            Member("林青").attribute.health = 90;
            Member("苏瑶").attribute.health = 50;
            Click(View + "/btnEscape");
            Assert.False(Find(View).activeInHierarchy);
            Assert.True(Find(Map + "/rootBag/btnConfirm").activeInHierarchy);
            Assert.Equal("100/100", Text(Map + "/rootMembers/0/textBlood"));
            Assert.Equal("40", supply.paramDict["leftSupply"]);
            Assert.Equal("50/80", Text(Map + "/rootMembers/1/textBlood"));
            string distance = Text(Map + "/textHeadTip");
            Engine.Run(4);
            Assert.Equal(distance, Text(Map + "/textHeadTip"));
        }

        [Fact]
        public void AllAdventurersDeadLosesAndEndsExploration()
        {
            NewGame();
            MeetWolf();
            Wolf.attribute.health = Wolf.attribute.maxHealth = 1000;
            foreach (var member in Battle.battleData.groupA) member.attribute.health = 1;
            Click(View + "/btnAutoFight");
            RunUntilBattleEnds();
            Assert.True(Find(Map + "/rootBag/btnConfirm").activeInHierarchy);
            for (int i = 0; i < 3; i++)
                Assert.StartsWith("0/", Text(Map + "/rootMembers/" + i + "/textBlood"));
        }

        [Fact]
        public void DragOnBackgroundTurnsCamera()
        {
            NewGame();
            MeetWolf();
            var before = Camera.main.transform.eulerAngles;
            Engine.Drag(Find(View + "/emptyClickBoard"), Wolf.GetEntity().gameObject);
            Assert.NotEqual(before, Camera.main.transform.eulerAngles);
        }

        [Fact]
        public void SecondClickOnSelectedCharacterOpensItsInfoAndBackgroundClosesIt()
        {
            NewGame();
            MeetWolf();
            var model = Wolf.GetEntity().gameObject;
            Engine.Click(model);
            Assert.False(Find("ViewManager/characterInfomationView").activeInHierarchy);
            Engine.Click(model);
            Assert.True(Find("ViewManager/characterInfomationView").activeInHierarchy);
            Assert.Equal("野狼", Text("ViewManager/characterInfomationView/textName"));
            Assert.Equal(Vector3.zero, Find(View).transform.localScale);
            Click("ViewManager/characterInfomationView/btnBg");
            Assert.False(Find("ViewManager/characterInfomationView").activeInHierarchy);
            Assert.Equal(Vector3.one, Find(View).transform.localScale);
        }
    }
}

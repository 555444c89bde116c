/*
 * Plays the exploration until its first battle, then drives the battle view by dragging skill
 * buttons onto character models, clicking buttons or calling BattleSystem directly. It checks
 * attributes, head board texts and the exploration map afterwards. Damage and heal checks accept
 * the range 0.925 to 1.075 times the expected value. Any equipment or formation must be set before
 * MeetWolf, and Wolf and Member only work once the battle data exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Alchemy.Tests
{
    /// <summary>Battle and character inspection, from the exploration's first monster
    /// (a wolf at 10 li of district 106).</summary>
    public class BattleTests : Scene
    {
        const string View = "BattleSystem/battleSceneView";
        const string Map = "ViewManager/explorationMapView";
        static BattleSystem Battle => BattleSystem.Instance;
        /// <summary>
        /// Reads the live battle data on each access, so attribute changes made in a test are the
        /// ones the battle uses.
        /// </summary>
        static CharacterComponent Wolf => Battle.battleData.groupB[0];
        static CharacterComponent Member(string name) => Battle.battleData.groupA.Find(c => c.charName == name);

        /// <summary>Walks until the exploration meets the wolf; 林青, the fastest, is then to act.</summary>
        static void MeetWolf()
        {
            // Polls in 0.1-second steps for at most 100 steps, about ten seconds of engine time,
            // and stops as soon as the view is active.
            for (int i = 0; i < 100 && !Find(View).activeInHierarchy; i++) Engine.Run(0.1f);
            Assert.True(Find(View).activeInHierarchy);
        }

        static void RunUntilBattleEnds()
        {
            // Allows at most 120 half-second steps, about a minute of engine time, for the battle
            // view to close.
            for (int i = 0; i < 120 && Find(View).activeInHierarchy; i++) Engine.Run(0.5f);
            Assert.False(Find(View).activeInHierarchy);
        }

        static void ReleaseSkill(int cell, CharacterComponent target)
        {
            // Cells are named by their number from 0. The drag ends on the target's entity model,
            // and half a second lets the release settle.
            Engine.Drag(Find(View + "/rootSkillFrame/rootSkills/" + cell + "/btn"), target.GetEntity().gameObject);
            Engine.Run(0.5f);
        }

        /// <summary>The words of every active Text under a path, as the screen shows them.</summary>
        static List<string> Texts(string path)
        {
            var words = new List<string>();
            // Inactive objects are skipped together with their whole subtree. Children pop in
            // reverse order, so the list isn't in hierarchy order, and callers only test whether
            // it contains a text.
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
            // Checks both the drop in the exploration bag and its notice in the tip view.
            Assert.Contains("获得 兽皮 X 1", Texts("ViewManager/tipView"));
            string distance = Text(Map + "/textHeadTip");
            Engine.Run(2);
            // The distance text changing after two seconds shows that walking has resumed.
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
            // The wolf starts at 40 health. For an attack of 10 it must lose between 9.25 and
            // 10.75.
            Assert.InRange(40 - wolfHealth, attack * 0.925f, attack * 1.075f);
            // The board shows the health truncated by the int cast.
            Assert.Contains((int)wolfHealth + "/40", Texts(View + "/rootHeadBoard"));

            Engine.Run(1);
            float heal = Member("苏瑶").attribute.heal;
            var shi = Member("石坚");
            // Setting health to 100 leaves room below the maximum of 160, so the heal's gain can
            // be measured.
            shi.attribute.health = 100;
            ReleaseSkill(1, shi);       // 苏瑶's 水愈
            Assert.InRange(shi.attribute.health - 100, heal * 0.925f, heal * 1.075f);
            Assert.Contains((int)shi.attribute.health + "/160", Texts(View + "/rootHeadBoard"));
        }

        [Fact]
        public void ShieldsTakeDamageBeforeHealth()
        {
            NewGame();
            MeetWolf();
            // A resistance of 50 halves primary damage, and the 100 shield absorbs all of it, so
            // health stays at 40. For an attack of 20 the shield loses 9.25 to 10.75.
            Wolf.attribute.primaryResistance = 50;
            Wolf.attribute.sheild = 100;
            float attack = Member("林青").attribute.attack;
            ReleaseSkill(0, Wolf);
            Assert.Equal(40, Wolf.attribute.health);
            Assert.InRange(100 - Wolf.attribute.sheild, attack * 0.5f * 0.925f, attack * 0.5f * 1.075f);
            // With a shield up, the board reads health/max followed by "+shield".
            Assert.Contains("40/40+" + (int)Wolf.attribute.sheild, Texts(View + "/rootHeadBoard"));

            // 苏瑶's 霜寒体 makes her a shield as her round starts: 5 + 1% of max health + 10% of heal.
            Engine.Run(1);
            var su = Member("苏瑶");
            float made = 5 + 0.01f * su.attribute.maxHealth + 0.1f * su.attribute.heal;
            float shield = su.attribute.sheild;
            Assert.InRange(shield, made * 0.925f, made * 1.075f);
            // Primary damage of 50 empties her shield first, and the rest comes off her health,
            // which the range assumes was 80. For example, a shield of 6 against exactly 50 damage
            // leaves 36.
            Battle.DamageSettle(su, 50, DamageType.Primary);
            Assert.Equal(0, su.attribute.sheild);
            Assert.InRange(su.attribute.health, 80 - 50 * 1.075f + shield, 80 - 50 * 0.925f + shield);
        }

        [Fact]
        public void LimitedUseSkillOnThePageTwoCellStopsAfterMaxTime()
        {
            NewGame();
            var supply = ItemSystem.Instance.InitNewItem(3001, 20);
            // Copies only the skill-type grades of the second loop of the recipe keyed 2 onto the
            // item, which is then worn by adventurer 1.
            foreach (var grade in AlchemySystem.Instance.loopMapDicts[2].alchemyLoops[1].effectGrades)
                if (grade.gradeType == EffectGradeEnum.SkillData) supply.AddSkillDataFromEffectGrade(grade.skillData);
            ExplorationSystem.Instance.PutOnEquip(supply, 1, 5);
            var su = ExplorationSystem.Instance.GetAdventurer(1);
            var dissolve = su.skillList.Find(s => s.skillKey == SkillEnum.Skill11_ArmourDissolve);
            Battle.AddAutoSkill(su, dissolve);
            // Adding the skill to the auto list at Mandatory priority makes the auto fight reach
            // for it whenever it can be used.
            Battle.ChangePriority(dissolve, BattleSystem.SkillPriorityEnum.Mandatory);
            MeetWolf();
            // Raising the wolf's health keeps the fight going long enough for the use limit to be
            // reached.
            Wolf.attribute.health = Wolf.attribute.maxHealth = 1000;
            ReleaseSkill(0, Wolf);
            Engine.Run(1);
            Click(View + "/rootSkillFrame/btnNextSkillPage");
            ReleaseSkill(0, Wolf);      // the seventh of 苏瑶's skills, 解甲
            Assert.Equal("苏瑶使用解甲术壹", Text(View + "/rootActingText/textActing"));
            Assert.Equal(-3, Wolf.attribute.primaryResistance);     // 30 off a resistance of 0 counts a tenth

            Click(View + "/btnAutoFight");
            Engine.Run(30);
            // One manual release plus one automatic one uses up maxTime, so the count stops at two
            // and leftTime ends at "0".
            Assert.Equal(2, Member("苏瑶").SkillRecord.FindAll(r => r.skillData == dissolve).Count);
            Assert.Equal("0", dissolve.paramDict["leftTime"]);
        }

        [Fact]
        public void AttackPropertyRaisesItsOwnDamageTypeAndLowersHealth()
        {
            NewGame();
            var sword = ItemSystem.Instance.InitNewItem(2001, 20);
            sword.properties.Clear();
            sword.AddProperty(new Item.Property { type = ItemPropertyEnum.AttackThunder01, level = 2 });     // 静磁二
            sword.AddProperty(new Item.Property { type = ItemPropertyEnum.AttackAir01, level = 4 });         // 飞竹四, set up after it
            ExplorationSystem.Instance.PutOnEquip(sword, 0, 0);
            MeetWolf();
            // One head board reads 72/100 once the sword is worn.
            Assert.Contains("72/100", Texts(View + "/rootHeadBoard"));
            Wolf.attribute.health = Wolf.attribute.maxHealth = 1000;
            var lin = Member("林青");
            // Thunder hits at 0.8 of attack, and the thunder property raises it by 1.2: an attack
            // of 10 expects 9.6.
            float raised = lin.attribute.attack * 0.8f * 1.2f;
            ReleaseSkill(2, Wolf);      // 奔雷咒, Thunder at 0.8 of attack
            Assert.InRange(1000 - Wolf.attribute.health, raised * 0.925f, raised * 1.075f);
            float health = Wolf.attribute.health;
            Battle.DamageSettle(Wolf, lin.skillList[0], lin, 100, DamageType.Primary);     // a normal attack's type
            // The same hit as a primary type gets no raise, so 100 damage falls within 92.5 to
            // 107.5.
            Assert.InRange(health - Wolf.attribute.health, 92.5f, 107.5f);
        }

        [Fact]
        public void HealPropertiesRaiseTheHealTheHolderGivesAndTheHealItReceives()
        {
            NewGame();
            // Member 1 is given Heal02 and member 2 Heal01, each at level 4.
            foreach (var (member, type) in new[] { (1, ItemPropertyEnum.Heal02), (2, ItemPropertyEnum.Heal01) })
            {
                var sword = ItemSystem.Instance.InitNewItem(2001, 20);
                sword.properties.Clear();
                sword.AddProperty(new Item.Property { type = type, level = 4 });
                ExplorationSystem.Instance.PutOnEquip(sword, member, 0);
            }
            MeetWolf();
            ReleaseSkill(0, Wolf);
            Engine.Run(1);
            var shi = Member("石坚");
            shi.attribute.health = 1;
            shi.attribute.maxHealth = 1000;
            // Each property doubles the heal, so a heal of 10 expects 40.
            float raised = Member("苏瑶").attribute.heal * 2 * 2;
            ReleaseSkill(1, shi);       // 苏瑶's 水愈: 春风四 on the healer, 生脉四 on the healed
            Assert.InRange(shi.attribute.health - 1, raised * 0.925f, raised * 1.075f);
        }

        [Fact]
        public void ProtectedTargetHandsAFireHitToItsGuard()
        {
            NewGame();
            // 苏瑶 one row below 石坚, whose 连环 guards her.
            ExplorationSystem.Instance.SetAdventurersFormation(new List<Vector2Int> { new Vector2Int(3, 3), new Vector2Int(4, 2), new Vector2Int(4, 3) });
            MeetWolf();
            var su = Member("苏瑶");
            var shi = Member("石坚");
            float suHealth = su.attribute.health, shiHealth = shi.attribute.health;
            var redLotus = new SkillData { skillKey = SkillEnum.Skill03_RedLotus, level = 1 };
            // Calls the skill's calculation directly with her as the only target, so the guard's
            // handover is tested without the UI.
            redLotus.GetSkill().SkillCalculate(new List<CharacterComponent> { su }, redLotus, Wolf, su.GetSelfLogicPos());
            Assert.Equal(suHealth, su.attribute.health);
            Assert.True(shi.attribute.health < shiHealth);
        }

        [Fact]
        public void SwitchClickedTwiceThenADeathLetsTheBattleEnd()
        {
            NewGame();
            MeetWolf();
            Wolf.attribute.health = 1;
            // Switch is clicked, half a second and more passes, and it is clicked again. With the
            // wolf at 1 health, the next release must still end the battle.
            Click(View + "/btnSwitch");
            Engine.Run(0.6f);
            Click(View + "/btnSwitch");     // a first click again: every board is listed again
            ReleaseSkill(0, Wolf);
            RunUntilBattleEnds();
        }

        [Fact]
        public void FreezeSkipsEveryRoundItLasts()
        {
            NewGame();
            MeetWolf();
            Wolf.attribute.health = Wolf.attribute.maxHealth = 1000;
            var freeze = BuffBase.CreateBuff(BuffEnum.Buff03_Freeze);
            // The freeze lasts two rounds, and the loop runs at most 600 steps of 0.1 seconds
            // while waiting for the wolf's first own action.
            freeze.SetParam(new Dictionary<string, string> { ["leftRound"] = "2" });
            Wolf.AddBuff(freeze);
            Click(View + "/btnAutoFight");
            var words = new List<string>();
            for (int i = 0; i < 600 && Wolf.SkillRecord.Count == 0; i++)
            {
                Engine.Run(0.1f);
                string word = Text(View + "/rootActingText/textActing");
                // Consecutive repeats of the same text are dropped, so each frozen round is
                // counted once.
                if (words.Count == 0 || words[words.Count - 1] != word) words.Add(word);
            }
            Assert.Equal(2, words.FindAll(word => word == "野狼处于冻结中").Count);
            Assert.DoesNotContain(freeze, Wolf.buffList);
        }

        [Fact]
        public void EscapeEndsExplorationWritesHealthBackAndUsesSupplyOnce()
        {
            NewGame();
            // The pill is built from config 3001 without InitNewItem and carries only one supply
            // effect, with maxSupply 50, worn by member 0.
            var pill = new Item();
            pill.ParseDataFromConfig(3001);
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
            // 林青 wears the supply: raising him from 90 to 100 uses 10 of 50, leaving 40. 苏瑶 has
            // none and stays at 50/80.
            Assert.Equal("100/100", Text(Map + "/rootMembers/0/textBlood"));
            Assert.Equal("40", supply.paramDict["leftSupply"]);
            Assert.Equal("50/80", Text(Map + "/rootMembers/1/textBlood"));
            string distance = Text(Map + "/textHeadTip");
            Engine.Run(4);
            // Four seconds without any change in distance shows that the exploration has ended.
            Assert.Equal(distance, Text(Map + "/textHeadTip"));
        }

        [Fact]
        public void AllAdventurersDeadLosesAndEndsExploration()
        {
            NewGame();
            MeetWolf();
            // A strong wolf against members at 1 health ends in a loss, and every member board
            // then starts with "0/".
            Wolf.attribute.health = Wolf.attribute.maxHealth = 1000;
            Wolf.attribute.attack = 100;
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
            // Dragging from the empty board onto the wolf must turn the main camera.
            Engine.Drag(Find(View + "/emptyClickBoard"), Wolf.GetEntity().gameObject);
            Assert.NotEqual(before, Camera.main.transform.eulerAngles);
        }

        [Fact]
        public void SecondClickOnSelectedCharacterOpensItsInfoAndBackgroundClosesIt()
        {
            NewGame();
            MeetWolf();
            var model = Wolf.GetEntity().gameObject;
            // The first click only selects the model, and the second opens its info. The battle
            // view is scaled to zero while the info shows and scaled back to one once it closes.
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

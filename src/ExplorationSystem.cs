/*
 * Runs the game's exploration loop. On Awake it loads character, monster and district configs from
 * Resources and builds a team of three adventurers. While exploring, FixedUpdate advances a timer
 * that resolves one checkpoint every normalCheckTime seconds. Checkpoints are generated in batches
 * at mapCheckInterval spacing and keyed by distance; resolving one stops the run and then starts a
 * battle, grants pickup items, opens an event tip or simply resumes. Loot collects in
 * explorationBag and only reaches the main bag in EndExploration, and unlocked start points,
 * stored per region, decide which map events are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using UnityEngine.Events;
using static Alchemy.ExplorationSystem;

namespace Alchemy
{
    public class ExplorationSystem : MonoBehaviour
    {
        /// <summary>
        /// Set in Init during Awake; Adventurer.InitLevelData reads characterConfigDict through it,
        /// so it must be assigned before InitData runs.
        /// </summary>
        public static ExplorationSystem Instance;
        public ExplorationMapView explorationMapView;
        public AdventurerView explorationView;

        /// <summary>
        /// Holds three adventurers built in InitData; callers index it by 0 to 2, and every one of
        /// them has six equipment slots.
        /// </summary>
        private List<Adventurer> adventurerList;
        public Dictionary<int, ConfigCharacter> characterConfigDict;
        /// <summary>
        /// Grid positions of the adventurers, in the same order as adventurerList; passed to the
        /// battle and to the team view.
        /// </summary>
        private List<Vector2Int> adventurersFormation;

        /// <summary>
        /// Keyed by monster id across every ConfigMonster asset; when two assets share an id, the
        /// one loaded later wins.
        /// </summary>
        public Dictionary<int, Monster> monsterConfigDict;

        /// <summary>
        /// Distance of the checkpoint that the next timer tick will resolve; CheckNextPoint
        /// advances it by mapCheckInterval after each resolution.
        /// </summary>
        private int nextCheckPointDistance; public int NextCheckPointDistance => nextCheckPointDistance;
        /// <summary>
        /// Every generated checkpoint distance, in ascending order; it is only cleared in
        /// ResetMapData, and its first entry seeds nextCheckPointDistance.
        /// </summary>
        private List<int> curMapCheckDistanceList;
        /// <summary>
        /// Spacing between checkpoints; all checkpoint distances are multiples of this value.
        /// </summary>
        private int mapCheckInterval = 5; public int MapCheckInterval => mapCheckInterval;
        private Dictionary<int, ConfigDistrict> districtConfigDict; public Dictionary<int, ConfigDistrict> DistrictConfigDict => districtConfigDict;
        /// <summary>
        /// Generated checkpoints keyed by their distance; CheckNextPoint and GetDisplayIcon look
        /// entries up by exact distance.
        /// </summary>
        private Dictionary<int, CheckPoint> curMapCheckPoint; public Dictionary<int, CheckPoint> CurMapCheckPoint => curMapCheckPoint;

        /// <summary>
        /// Seconds of exploration time between two checkpoint resolutions.
        /// </summary>
        private float normalCheckTime = 3f; public float NormalCheckTime => normalCheckTime;
        /// <summary>
        /// Start points the player has recorded, grouped by region; temporary points may appear
        /// more than once, permanent ones only once.
        /// </summary>
        private Dictionary<RegionEnum, List<MapStartPoint>> unlockDistrictDict; public Dictionary<RegionEnum, List<MapStartPoint>> UnlockDistrictDict => unlockDistrictDict;

        public enum RegionEnum
        {
            MountGreenLotus, LakeDream, VallyMaple
        }
        public enum CheckPointEnum
        {
            Empty, Monster, PickUp, Event
        }
        public struct CheckPoint
        {
            public int distance;
            public CheckPointEnum type;
            public string key;
        }
        private ConfigDistrict curDistrictConfig;

        private List<Item> explorationBag;

        /// <summary>
        /// Distance from which the next batch of checkpoints will be generated; after a batch it is
        /// the last generated distance, so the next batch starts one interval later.
        /// </summary>
        private int nextGenerateStartDistance;
        /// <summary>
        /// Time accumulated toward the next checkpoint; it is reduced by normalCheckTime rather
        /// than reset, so leftover time carries over.
        /// </summary>
        private float passTime;
        private bool isExplorating;

        /// <summary>
        /// Action run by RunAutoEventSelect when the event countdown expires; RunEvent sets it for
        /// every event type except DistrictEnd.
        /// </summary>
        private UnityAction autoEventSelect;

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Time.deltaTime inside FixedUpdate is the fixed step, so exploration advances at a steady
        /// rate regardless of frame rate.
        /// </summary>
        private void FixedUpdate()
        {
            if (isExplorating)
            {
                ExplorationRun();
            }
        }

        /// <summary>
        /// Order matters: Instance and the character configs must exist before InitData, because
        /// each adventurer's InitLevelData looks up its config through Instance.
        /// </summary>
        private void Init()
        {
            Instance = this;
            InitCharacterConfig();
            InitMapConfig();
            InitMonsterConfig();
            InitData();
        }

        /// <summary>
        /// Creates adventurers with character IDs 1, 2 and 3 at level 1, each with six null
        /// equipment slots, then resets the map and bag containers.
        /// </summary>
        private void InitData()
        {
            adventurerList = new List<Adventurer>();
            for (int i = 0; i < 3; i++)
            {
                adventurerList.Add(new Adventurer());
                adventurerList[i].characterID = (i + 1);
                for (int j = 0; j < 6; j++)
                {
                    adventurerList[i].equipList.Add(null);
                }
                adventurerList[i].level = 1;
                adventurerList[i].InitLevelData();
            }
            curMapCheckPoint = new Dictionary<int, CheckPoint>();
            curMapCheckDistanceList = new List<int>();
            explorationBag = new List<Item>();
            isExplorating = false;
            unlockDistrictDict = new Dictionary<RegionEnum, List<MapStartPoint>>(); ;
            // Assigns the static default list itself, not a copy, so until SetAdventurersFormation
            // replaces it the formation is the shared instance.
            adventurersFormation = defaultAdventurerPos;


        }

        /// <summary>
        /// Returns the item in the given slot, or null when the slot is empty.
        /// </summary>
        public Item GetTeamEquip(int charIndex, int equipIndex)
        {
            return adventurerList[charIndex].equipList[equipIndex];
        }
        public Adventurer GetAdventurer(int charIndex)
        {
            return adventurerList[charIndex];
        }

        /// <summary>
        /// Any item already in the slot goes back to the main bag before the new one takes its
        /// place. ResetEquipmentState must run before UpdateAutoSkill, because UpdateAutoSkill
        /// matches entries against the rebuilt skillList.
        /// </summary>
        public void PutOnEquip(Item item, int charIndex, int equipIndex)
        {
            var adventurer = adventurerList[charIndex];
            if (adventurer.equipList[equipIndex] != null)
            {
                ItemSystem.Instance.BagAddItems(adventurer.equipList[equipIndex]);
            }
            adventurer.equipList[equipIndex] = item;
            adventurer.ResetEquipmentState();
            ItemSystem.Instance.BagRemoveItem(item);
            UpdateAutoSkill(adventurer);
        }
        /// <summary>
        /// Empties the slot, rebuilds the adventurer's state and returns the item to the main bag,
        /// then resyncs the auto-skill table against the new skill list.
        /// </summary>
        public void TakeOffEquip(int charIndex, int equipIndex)
        {
            var adventurer = adventurerList[charIndex];
            var equip = adventurer.equipList[equipIndex];
            adventurer.equipList[equipIndex] = null;
            adventurer.ResetEquipmentState();
            ItemSystem.Instance.BagAddItems(equip);
            UpdateAutoSkill(adventurer);
        }

        /// <summary>
        /// Loads saved equipment into one adventurer's slots by index, rebuilds that adventurer's
        /// state and refreshes the team view. A null list leaves everything unchanged.
        /// </summary>
        public void EquipmentFromFile(int charIndex, List<Item> equipmentList)
        {
            if (equipmentList == null) return;
            for (int i = 0; i < equipmentList.Count; i++)
            {
                Item item = equipmentList[i];
                // Null (a slot saved in this session) or an itemID of 0 (saved data) marks an empty
                // slot. This relies on equipmentList having no more than the 6 slots created in
                // InitData.
                if (item != null && item.itemID != 0)
                {
                    adventurerList[charIndex].equipList[i] = item;
                }
                else
                {
                    adventurerList[charIndex].equipList[i] = null;
                }
            }
            adventurerList[charIndex].ResetEquipmentState();
            explorationView.UpdateTeam();
        }

        /// <summary>
        /// Loads every ConfigCharacter under Config/Character, calls Init on each and keys it by
        /// characterID; a later duplicate ID overwrites the earlier one.
        /// </summary>
        private void InitCharacterConfig()
        {
            var arr = Resources.LoadAll<ConfigCharacter>("Config/Character");
            characterConfigDict = new Dictionary<int, ConfigCharacter>();
            foreach (var item in arr)
            {
                item.Init();
                characterConfigDict[item.characterID] = item;
            }
        }

        public List<Vector2Int> AdventurersFormation => adventurersFormation;
        /// <summary>
        /// Rebuilds every adventurer's derived state from its equipment, places them in the view by
        /// the current formation, then resets the auto-skill tables.
        /// </summary>
        public void InitAdventurersCallback()
        {
            foreach (var item in adventurerList)
            {
                if (item != null)
                    item.ResetEquipmentState();
            }
            explorationView.InitAdventurerPos(adventurerList, adventurersFormation);
            InitAutoSkill();
        }
        public void SetAdventurersFormation(List<Vector2Int> adventurersFormation)
        {
            this.adventurersFormation = adventurersFormation;
        }

        /// <summary>
        /// Clears all auto-skill tables and priorities, then gives each adventurer a fresh table
        /// that holds only its Skill01_NormalAttack skills.
        /// </summary>
        public void InitAutoSkill()
        {
            BattleSystem.Instance.skillPriorityDict.Clear();
            BattleSystem.Instance.adventurersAutoSkillTables.Clear();
            for (int i = 0; i < adventurerList.Count; i++)
            {
                var adventurer = adventurerList[i];
                BattleSystem.Instance.adventurersAutoSkillTables[adventurer] = new List<SkillData>();
                foreach (var item in adventurer.skillList)
                {
                    if (item.skillKey == SkillEnum.Skill01_NormalAttack)
                    {
                        BattleSystem.Instance.AddAutoSkill(adventurer, item);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the table from the end, so that if RemoveAutoSkill shrinks the list, the indices
        /// still to be visited do not shift. This expects the adventurer to already have a table,
        /// created by InitAutoSkill.
        /// </summary>
        public void UpdateAutoSkill(Adventurer adventurer)
        {
            for (int i = BattleSystem.Instance.adventurersAutoSkillTables[adventurer].Count - 1; i >= 0; i--)
            {
                var skillData = BattleSystem.Instance.adventurersAutoSkillTables[adventurer][i];
                // After ResetEquipmentState rebuilds skillList with new SkillData instances, every
                // entry is swapped for the new instance with the same skill key and keeps its old
                // priority.
                foreach (var item in adventurer.skillList)
                {
                    if (item.skillKey == skillData.skillKey)
                    {
                        BattleSystem.Instance.adventurersAutoSkillTables[adventurer][i] = item;
                        var temp = BattleSystem.Instance.skillPriorityDict[skillData];
                        BattleSystem.Instance.skillPriorityDict.Remove(skillData);
                        BattleSystem.Instance.skillPriorityDict[item] = temp;
                    }
                }
                // An entry that was swapped is no longer in the table, so removing its stale
                // instance does nothing. Only an entry with no new instance (the skill of
                // equipment that was taken off) is dropped.
                if (!adventurer.skillList.Contains(skillData))
                {
                    BattleSystem.Instance.RemoveAutoSkill(adventurer, skillData);
                }
            }
        }

        /// <summary>
        /// Flattens the monsters of every ConfigMonster asset under Config/Monster into one
        /// dictionary keyed by monster id.
        /// </summary>
        private void InitMonsterConfig()
        {
            var arr = Resources.LoadAll<ConfigMonster>("Config/Monster");
            monsterConfigDict = new Dictionary<int, Monster>();
            foreach (var item in arr)
            {
                foreach (var monster in item.monsters)
                {
                    monsterConfigDict[monster.id] = monster;
                }
            }
        }

        /// <summary>
        /// All districts are registered before any Init call runs, so the dictionary is complete
        /// during every district's Init.
        /// </summary>
        private void InitMapConfig()
        {
            var arr = Resources.LoadAll<ConfigDistrict>("Config/Map");
            districtConfigDict = new Dictionary<int, ConfigDistrict>();
            foreach (var item in arr)
            {
                districtConfigDict[item.id] = item;
            }
            foreach (var item in arr)
            {
                item.Init();
            }
        }

        /// <summary>
        /// Stops the run and rebuilds each adventurer from equipment, which also restores full
        /// health. It then passes the gathered loot to game progress and the main bag, and clears
        /// explorationBag so the next run starts empty.
        /// </summary>
        public void EndExploration()
        {
            StopExplorating();
            for (int i = 0; i < adventurerList.Count; i++)
            {
                if (adventurerList[i] != null)
                {
                    adventurerList[i].ResetEquipmentState();
                    UpdateAutoSkill(adventurerList[i]);
                }
            }

            GameProgressSystem.Instance.UpdateGameProgress(explorationBag);
            ItemSystem.Instance.BagAddItems(explorationBag);
            explorationBag.Clear();
            ViewManager.Instance.OpenAdventurerView();

            GameEventSystem.Instance.CheckGameEvent(GameEventTriggerEnum.EndExploration);
        }
        /// <summary>
        /// A temporary start point is used up: it is removed from the unlocked list before the run
        /// begins.
        /// </summary>
        public void StartExploration(MapStartPoint startPoint)
        {
            if (startPoint.isTemporary)
            {
                unlockDistrictDict[startPoint.GetRegion()].Remove(startPoint);
            }
            StartExploration(startPoint.districtID, startPoint.startDistance);
        }

        /// <summary>
        /// Order: the district config is re-initialised and the bag is cleared before checkpoints
        /// are generated. One ExplorationRun call right after opening the view sets the head tip
        /// and timer display without waiting for FixedUpdate.
        /// </summary>
        public void StartExploration(int districtID, int startDistance)
        {

            districtConfigDict[districtID].Init();
            explorationBag.Clear();
            ResetMapData(districtID, startDistance);
            explorationMapView.InitAdventurerData(adventurerList);
            ContinueExplorating();
            ViewManager.Instance.OpenExplorationMapView();
            ExplorationRun();

            GameEventSystem.Instance.CheckGameEvent(GameEventTriggerEnum.StartExploration);
        }
        public void ResetMapData(MapStartPoint startPoint)
        {
            ResetMapData(startPoint.districtID, startPoint.startDistance);
        }
        /// <summary>
        /// Discards all checkpoints and regenerates from startDistance in the given district, so
        /// the first checkpoint is the first multiple of mapCheckInterval above startDistance. The
        /// timer restarts at zero.
        /// </summary>
        public void ResetMapData(int districtID, int startDistance)
        {
            curMapCheckPoint.Clear();
            curMapCheckDistanceList.Clear();
            curDistrictConfig = districtConfigDict[districtID];
            nextGenerateStartDistance = startDistance;
            GenerateCheckPoint();
            nextCheckPointDistance = curMapCheckDistanceList[0];
            passTime = 0;
            explorationMapView.ResetMap();
        }

        /// <summary>
        /// Generates about twenty intervals ahead: from nextGenerateStartDistance up to that value
        /// plus 20 × mapCheckInterval.
        /// </summary>
        public void GenerateCheckPoint()
        {
            GenerateCheckPoint(nextGenerateStartDistance, nextGenerateStartDistance + mapCheckInterval * 20);
        }
        /// <summary>
        /// The first point is the next multiple of mapCheckInterval strictly above startDis.
        /// Example with interval 5: startDis 12 and endDis 112 give 15, 20, … 110; then 115 exceeds
        /// 112, so nextGenerateStartDistance becomes 110 and the next batch starts at 115 with no
        /// duplicate. With startDis 0, the first point is 5.
        /// </summary>
        public void GenerateCheckPoint(int startDis, int endDis)
        {
            int distance = (startDis - startDis % mapCheckInterval) + mapCheckInterval;
            while (true)
            {
                if (distance > endDis)
                {
                    nextGenerateStartDistance = distance - mapCheckInterval;
                    return;
                }
                curMapCheckDistanceList.Add(distance);
                CheckPoint checkPoint = new CheckPoint();
                // The district config picks the checkpoint type for this distance; only PickUp,
                // Monster and Event points get a group key, and Empty points keep an empty key.
                checkPoint.type = curDistrictConfig.GetCheckPointType(distance);
                checkPoint.distance = distance;
                checkPoint.key = "";
                if (checkPoint.type == CheckPointEnum.PickUp)
                {
                    checkPoint.key = curDistrictConfig.GetRandomPickupGroup(distance);
                }
                else if (checkPoint.type == CheckPointEnum.Monster)
                {
                    checkPoint.key = curDistrictConfig.GetRandomMonsterGroup(distance);
                }
                else if (checkPoint.type == CheckPointEnum.Event)
                {
                    checkPoint.key = curDistrictConfig.GetRandomEventGroup(distance);
                }
                curMapCheckPoint[distance] = checkPoint;

                distance += mapCheckInterval;
            }
        }



        /// <summary>
        /// Returns the label shown on the map for a checkpoint: the first monster's name for a
        /// monster group, the group name or a fixed label for a pickup, and a fixed exit or event
        /// label for events. It returns an empty string for empty points and for events already
        /// passed. The distance must be a generated checkpoint.
        /// </summary>
        public string GetDisplayIcon(int distance)
        {
            var checkPoint = curMapCheckPoint[distance];
            if (checkPoint.type == CheckPointEnum.Monster)
            {
                var group = curDistrictConfig.GetMonsterGroup(checkPoint.key);
                return monsterConfigDict[group.monsterIds[0]].name;
            }
            else if (checkPoint.type == CheckPointEnum.PickUp)
            {
                var group = curDistrictConfig.GetPickupGroup(checkPoint.key);
                if (group.name != null)
                {
                    return group.name;
                }
                return "宝箱";
            }
            else if (checkPoint.type == CheckPointEnum.Event)
            {
                var group = curDistrictConfig.GetEventGroup(checkPoint.key);
                if (group.eventType == MapEventType.DistrictEnd)
                {
                    return "出口";
                }
                else if (IsMapEventPass(group))
                {
                    return "";
                }
                return "事件";
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Creates the region's list on first use. Temporary points are appended even when an equal
        /// one exists, so they can stack; permanent points are added only when no equal entry is
        /// present.
        /// </summary>
        public void AddStartPoint(MapStartPoint startPoint)
        {
            if (!unlockDistrictDict.ContainsKey(startPoint.GetRegion()))
            {
                unlockDistrictDict[startPoint.GetRegion()] = new List<MapStartPoint>();
            }
            if (startPoint.isTemporary)
            {
                unlockDistrictDict[startPoint.GetRegion()].Add(startPoint);
                return;
            }
            if (!unlockDistrictDict[startPoint.GetRegion()].Contains(startPoint))
            {
                unlockDistrictDict[startPoint.GetRegion()].Add(startPoint);
            }
        }
        public void AddStartPoint(List<MapStartPoint> startPoints)
        {
            foreach (var item in startPoints)
            {
                AddStartPoint(item);
            }
        }
        /// <summary>
        /// Forgets every recorded start point in all regions.
        /// </summary>
        public void ClearStartPoint()
        {
            unlockDistrictDict.Clear();
        }

        /// <summary>
        /// Stops the run first; each branch except Empty leaves exploration stopped until a battle
        /// result, a tip button or PickUp resumes it. The distance advances only after the handler
        /// is called, so synchronous handlers such as PickUp still see the resolved point's
        /// distance.
        /// </summary>
        private void CheckNextPoint()
        {
            StopExplorating();
            if (curMapCheckPoint[nextCheckPointDistance].type == CheckPointEnum.Monster)
            {
                BattleBegin(curMapCheckPoint[nextCheckPointDistance].key);
            }
            else if (curMapCheckPoint[nextCheckPointDistance].type == CheckPointEnum.PickUp)
            {
                PickUp(curMapCheckPoint[nextCheckPointDistance].key);
            }
            else if (curMapCheckPoint[nextCheckPointDistance].type == CheckPointEnum.Event)
            {
                RunEvent(curMapCheckPoint[nextCheckPointDistance].key);
            }
            else
            {
                ContinueExplorating();
            }
            nextCheckPointDistance += mapCheckInterval;
            // Keeps about ten intervals generated ahead. Example: after generating 5 to 100,
            // nextGenerateStartDistance is 100; once the next distance reaches 55, 55 + 50 > 100,
            // so 105 to 200 are generated.
            if (nextCheckPointDistance + mapCheckInterval * 10 > nextGenerateStartDistance)
            {
                GenerateCheckPoint();
            }
        }

        /// <summary>
        /// Loot quality starts from the district's base range at this checkpoint's distance,
        /// widened by the group's extra bounds. Items go to explorationBag, not the main bag, and a
        /// tip lists each item once per unit before the run resumes.
        /// </summary>
        private void PickUp(string pickupGroupKey)
        {
            PickupGroup pickupGroup = curDistrictConfig.GetPickupGroup(pickupGroupKey);
            QualityRandomConfig qualityRandomConfig = curDistrictConfig.GetBaseRandomQualityConfig(nextCheckPointDistance);
            qualityRandomConfig.AddRange(pickupGroup.extraMinQuality, pickupGroup.extraMaxQuality);

            var pickUpItems = pickupGroup.itemGenerateConfig.GetGenerateItems(qualityRandomConfig);

            explorationBag.AddRange(pickUpItems);
            explorationMapView.UpdateBagView();

            List<string> tipList = new List<string>();
            for (int i = 0; i < pickUpItems.Count; i++)
            {
                tipList.Add("获得 " + pickUpItems[i].GetConfig().name + " X 1");
            }
            Alchemy.TipSystem.Instance.AddTipB(tipList, new Vector3(120f, 80f), false);

            ContinueExplorating();
        }

        /// <summary>
        /// Returns the live list, not a copy; items added here during a run reach the main bag in
        /// EndExploration.
        /// </summary>
        public List<Item> GetExplorationBag()
        {
            return explorationBag;
        }

        /// <summary>
        /// After a checkpoint triggers, the leftover passTime stays in the range 0 to
        /// normalCheckTime. The displayed distance therefore runs from one interval before
        /// nextCheckPointDistance up to it. Example: next = 20, passTime = 1.5, check time 3 gives
        /// 20 + 5 × (−1.5) / 3 = 17.5, shown as 17.
        /// </summary>
        private void ExplorationRun()
        {
            passTime += Time.deltaTime;
            explorationMapView.UpdateExploration(passTime);
            if (passTime > normalCheckTime)
            {
                passTime -= normalCheckTime;
                CheckNextPoint();
                explorationMapView.CheckNextPoint();
            }
            // The head tip reads region, district name and distance, joined by a separator and
            // ending with a distance unit.
            string headTip = RegionWord[curDistrictConfig.region];
            headTip += "·" + curDistrictConfig.districtName;
            int displayDistance = (int)(nextCheckPointDistance + mapCheckInterval * (passTime - normalCheckTime) / normalCheckTime);
            headTip += "·" + displayDistance.ToString() + "里";
            explorationMapView.UpdateHeadTip(headTip);
        }

        public void ContinueExplorating()
        {
            isExplorating = true;
            explorationMapView.UpdateStopBtn(false);
        }

        public void StopExplorating()
        {
            isExplorating = false;
            explorationMapView.UpdateStopBtn(true);
        }
        public void SwitchStopExplorating()
        {
            if (isExplorating)
            {
                StopExplorating();
                return;
            }
            ContinueExplorating();
        }

        /// <summary>
        /// Events already passed resume the run at once. Otherwise the tip view shows options whose
        /// callbacks resume or redirect exploration. Start-point and district-turning events set an
        /// automatic choice, while DistrictEnd ends the exploration with no automatic choice. The
        /// game-event hook runs for every event that is not passed.
        /// </summary>
        private void RunEvent(string eventGroupKey)
        {
            MapEventGroup eventGroup = curDistrictConfig.GetEventGroup(eventGroupKey);
            MapStartPoint mapPoint = eventGroup.mapPoint;

            if (IsMapEventPass(eventGroup))
            {
                ContinueExplorating();
                return;
            }

            bool haveAutoSelect = false;

            if (eventGroup.eventType == MapEventType.StartPoint)
            {
                var districtConfig = districtConfigDict[mapPoint.districtID];
                string title = "发现一个出发点";
                string content = string.Format("发现一个临时营地，有一条隐秘的安全道路通往这里，下次探索可以从这里开始。\n\n·{0}·{1} {2}里【{3}】\n", RegionWord[districtConfig.region], districtConfig.districtName, mapPoint.startDistance, mapPoint.isTemporary ? "临时" : "永久");

                explorationMapView.ShowTipView();
                explorationMapView.SetTipTitleAndContent(title, content);
                explorationMapView.HideAllTipButton();

                // A temporary point offers record or ignore; a permanent point offers only record.
                // In both cases the automatic choice records it.
                if (mapPoint.isTemporary)
                {
                    explorationMapView.SetTipButton(0, true, "记录", () => { KeepStartPoint(mapPoint); });
                    explorationMapView.SetTipButton(1, true, "忽略", () => { IgnoreEvent(); });
                    autoEventSelect = () => { KeepStartPoint(mapPoint); };
                }
                else
                {
                    explorationMapView.SetTipButton(0, true, "记录", () => { KeepStartPoint(mapPoint); });
                    autoEventSelect = () => { KeepStartPoint(mapPoint); };
                }

                haveAutoSelect = true;

            }
            else if (eventGroup.eventType == MapEventType.TurningUnsavable)
            {
                var districtConfig = districtConfigDict[mapPoint.districtID];
                string title = "发现另一个区域";
                string content = string.Format("发现了另一个区域的入口，可以选择是否进入。\n\n·{0}·{1}\n{2}\n", RegionWord[districtConfig.region], districtConfig.districtName, districtConfig.description);

                explorationMapView.ShowTipView();
                explorationMapView.SetTipTitleAndContent(title, content);
                explorationMapView.HideAllTipButton();
                explorationMapView.SetTipButton(0, true, "进入", () => { EnterOtherDistrict(mapPoint); });
                explorationMapView.SetTipButton(1, true, "忽略", () => { IgnoreEvent(); });
                autoEventSelect = () => { IgnoreEvent(); };
                haveAutoSelect = true;
            }
            else if (eventGroup.eventType == MapEventType.TurningSavable)
            {
                var districtConfig = districtConfigDict[mapPoint.districtID];
                string title = "发现另一个区域";
                string content = string.Format("发现了另一个区域的入口，可以选择是否进入,或者保留。\n\n·{0}·{1}\n{2}\n", RegionWord[districtConfig.region], districtConfig.districtName, districtConfig.description);

                explorationMapView.ShowTipView();
                explorationMapView.SetTipTitleAndContent(title, content);
                explorationMapView.HideAllTipButton();
                explorationMapView.SetTipButton(0, true, "进入", () => { EnterOtherDistrict(mapPoint); });
                explorationMapView.SetTipButton(1, true, "忽略", () => { IgnoreEvent(); });
                explorationMapView.SetTipButton(2, true, "记录", () => { KeepStartPoint(mapPoint); });
                autoEventSelect = () => { KeepStartPoint(mapPoint); };
                haveAutoSelect = true;
            }
            else if (eventGroup.eventType == MapEventType.DistrictEnd)
            {
                explorationMapView.ExplorationEnd();
            }

            // The countdown toward autoEventSelect only starts when the battle system's
            // auto-release flag is on and this event set an automatic choice; otherwise the
            // countdown text is hidden.
            if (haveAutoSelect && BattleSystem.Instance.autoReleaseSkill)
            {
                explorationMapView.StartEventAutoSelectCountdown();
            }
            else
            {
                explorationMapView.textTipCountDown.gameObject.SetActive(false);
            }
            GameEventSystem.Instance.CheckRegistGameEvent(eventGroup.gameEventKey);
        }

        /// <summary>
        /// Tip button callback: records the start point, closes the tip and resumes the run.
        /// </summary>
        public void KeepStartPoint(MapStartPoint startPoint)
        {
            AddStartPoint(startPoint);
            explorationMapView.HideTipView();
            ContinueExplorating();
        }
        public void IgnoreEvent()
        {
            explorationMapView.HideTipView();
            ContinueExplorating();
        }
        /// <summary>
        /// Switches the current run to another district from the point's distance; the bag and the
        /// timer state of the run carry over except that passTime restarts.
        /// </summary>
        public void EnterOtherDistrict(MapStartPoint startPoint)
        {
            ResetMapData(startPoint);
            explorationMapView.HideTipView();
            ContinueExplorating();
        }

        /// <summary>
        /// Returns true only when the region already holds a permanent start point with the same
        /// district and distance. A districtID of 0 returns false before any config lookup. The
        /// float distance is compared with the stored int by exact equality.
        /// </summary>
        public bool HasUnlockSameForeverSP(int districtID, float startDistance)
        {
            if (unlockDistrictDict == null || districtID == 0)
            {
                return false;
            }
            RegionEnum region = DistrictConfigDict[districtID].region;
            if (!unlockDistrictDict.ContainsKey(region))
            {
                return false;
            }
            foreach (var item in unlockDistrictDict[region])
            {
                if (!item.isTemporary && item.districtID == districtID && item.startDistance == startDistance)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Counts recorded points in the target's region that are equal to it by Equals, including
        /// temporary duplicates; returns 0 for districtID 0 or an unknown region.
        /// </summary>
        public int GetUnlockSameSPCount(MapStartPoint targetStartPoint)
        {
            if (unlockDistrictDict == null || targetStartPoint.districtID == 0)
            {
                return 0;
            }
            int count = 0;
            RegionEnum region = targetStartPoint.GetRegion();
            if (!unlockDistrictDict.ContainsKey(region))
            {
                return 0;
            }
            foreach (var item in unlockDistrictDict[region])
            {
                if (item.Equals(targetStartPoint))
                {
                    count++;
                }
            }
            return count;

        }
        /// <summary>
        /// A DistrictEnd event is never passed. Any other event is passed once its start point is
        /// recorded as permanent, or once five or more equal points are recorded in its region.
        /// </summary>
        public bool IsMapEventPass(MapEventGroup eventGroup)
        {
            if (eventGroup.eventType == MapEventType.DistrictEnd)
            {
                return false;
            }
            MapStartPoint mapPoint = eventGroup.mapPoint;
            if (HasUnlockSameForeverSP(mapPoint.districtID, mapPoint.startDistance))
            {
                return true;
            }
            if (GetUnlockSameSPCount(mapPoint) > 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called by the map view when the event countdown finishes; runs whichever choice the last
        /// RunEvent set.
        /// </summary>
        public void RunAutoEventSelect()
        {
            autoEventSelect();
        }

        /// <summary>
        /// Set by BattleBegin and read by BattleEnd for the drop key; it keeps the group of the
        /// current battle.
        /// </summary>
        private MonsterGroup monsterGroupInBattle;
        /// <summary>
        /// Monster ids with no config are skipped, so the battle may have fewer monsters than the
        /// group lists. The map view is hidden until BattleEnd shows it again.
        /// </summary>
        private void BattleBegin(string monsterGroupKey)
        {
            monsterGroupInBattle = curDistrictConfig.GetMonsterGroup(monsterGroupKey);
            var monsterIds = monsterGroupInBattle.monsterIds;
            List<Monster> monsterList = new List<Monster>();
            foreach (var item in monsterIds)
            {
                if (monsterConfigDict.ContainsKey(item))
                {
                    monsterList.Add(monsterConfigDict[item]);
                }
            }

            BattleSystem.Instance.InitBattle(monsterList, monsterGroupInBattle.formation.GetMonsterPos(), adventurerList, adventurersFormation);
            explorationMapView.gameObject.SetActive(false);
        }

        /// <summary>
        /// By the time a battle ends, CheckNextPoint has already advanced nextCheckPointDistance,
        /// so drop quality uses the next checkpoint's distance. A win adds drops to explorationBag
        /// and resumes the run; a loss ends the exploration. Afterwards the map view always returns
        /// and refreshes the adventurers.
        /// </summary>
        public void BattleEnd(bool win)
        {
            if (win)
            {
                DropGroup dropGroup = curDistrictConfig.GetDropGroup(monsterGroupInBattle.dropKey);
                QualityRandomConfig qualityRandomConfig = curDistrictConfig.GetBaseRandomQualityConfig(nextCheckPointDistance);
                qualityRandomConfig.AddRange(dropGroup.extraMinQuality, dropGroup.extraMaxQuality);
                var dropItems = dropGroup.itemGenerateConfig.GetGenerateItems(qualityRandomConfig);
                List<string> tipList = new List<string>();
                for (int i = 0; i < dropItems.Count; i++)
                {
                    tipList.Add("获得 " + dropItems[i].GetConfig().name + " X 1");
                }
                Alchemy.TipSystem.Instance.AddTipB(tipList, new Vector3(120f, 80f), false);

                explorationBag.AddRange(dropItems);
                explorationMapView.UpdateBagView();
                ContinueExplorating();
            }
            else
            {
                explorationMapView.ExplorationEnd();
            }
            BattleSystem.Instance.EndBattle();
            explorationMapView.gameObject.SetActive(true);
            explorationMapView.UpdateAdventurerData();
            // Even after a win, the exploration ends when no adventurer has health left.
            if (CheckExplorationEnd())
            {
                explorationMapView.ExplorationEnd();
            }
        }

        /// <summary>
        /// Returns false as soon as one adventurer has positive health; returns true when all have
        /// 0 or less, or when the list is empty.
        /// </summary>
        private bool CheckExplorationEnd()
        {
            for (int i = 0; i < adventurerList.Count; i++)
            {

                if (adventurerList[i].attribute.health > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Default grid positions for the three adventurers in list order; shared by every instance
        /// because it is static.
        /// </summary>
        public static List<Vector2Int> defaultAdventurerPos = new List<Vector2Int>()
        {
           new Vector2Int(3,3),new Vector2Int(2,3),new Vector2Int(4,3)
        };

        /// <summary>
        /// Maps each region to the display name used in head tips and event texts.
        /// </summary>
        public static Dictionary<RegionEnum, string> RegionWord = new Dictionary<RegionEnum, string>() { { RegionEnum.MountGreenLotus, "青莲后山" }, { RegionEnum.LakeDream, "云梦湖" }, { RegionEnum.VallyMaple, "红枫谷" } };
    }

    /// <summary>
    /// Serializable team member whose attributes, skills and best properties are always derived:
    /// level data first, then equipment, then properties.
    /// </summary>
    [Serializable]
    public class Adventurer
    {
        public int characterID;
        public string charName;
        public CharacterComponent.Attribute attribute;
        public List<SkillData> skillList;
        public List<Item> equipList;

        /// <summary>
        /// Cleared on each ResetData, so anything stored here is rebuilt whenever equipment state
        /// is reset.
        /// </summary>
        public Dictionary<string, string> dynamicData;
        /// <summary>
        /// Holds at most one property per type, the highest level seen, kept by AddProperty.
        /// </summary>
        public List<Item.Property> bestProperty;
        public int level;

        public Adventurer()
        {
            attribute = new CharacterComponent.Attribute();
            skillList = new List<SkillData>();
            equipList = new List<Item>();
            dynamicData = new Dictionary<string, string>();
            bestProperty = new List<Item.Property>();
        }
        /// <summary>
        /// Clones the config's base attributes, then adds the gain of every level from 1 up to and
        /// including the current level. Example: level 3 adds the gains of levels 1, 2 and 3.
        /// Skills are replaced by the config's active skills for that level.
        /// </summary>
        public void InitLevelData()
        {
            var config = ExplorationSystem.Instance.characterConfigDict[characterID];
            attribute = config.baseAttrs.Clone();
            for (int l = 1; l <= level; l++)
            {
                AddAttr(config.GetAddAttrByLevel(l));
            }
            skillList = config.GetActiveSkill(level);
            charName = config.characterName;

        }
        /// <summary>
        /// Returns the adventurer to the state given by level alone, dropping everything equipment
        /// added.
        /// </summary>
        public void ResetData()
        {
            skillList.Clear();
            dynamicData.Clear();
            bestProperty.Clear();
            InitLevelData();
        }


        /// <summary>
        /// A null list is ignored; each element is added to the attributes in order.
        /// </summary>
        public void AddAttr(List<AttributeElement> attrs)
        {
            if (attrs == null)
            {
                return;
            }
            foreach (var item in attrs)
            {
                attribute.Add(item);
            }
        }

        public void RemoveAttr(List<AttributeElement> attrs)
        {
            if (attrs == null)
            {
                return;
            }
            foreach (var item in attrs)
            {
                attribute.Remove(item);
            }
        }
        /// <summary>
        /// A skill whose key is already present replaces the existing one with whichever of the two
        /// GetBetterSkillData returns; a new key is appended.
        /// </summary>
        public void AddSkill(SkillData inputSkillData)
        {
            bool isExistKey = false;
            for (int i = 0; i < skillList.Count; i++)
            {
                SkillData skillData = skillList[i];
                if (skillData.skillKey == inputSkillData.skillKey)
                {
                    skillList[i] = inputSkillData.GetSkill().GetBetterSkillData(skillData, inputSkillData);
                    isExistKey = true;
                }
            }
            if (!isExistKey)
            {
                skillList.Add(inputSkillData);
            }
        }

        /// <summary>
        /// Keeps one entry per property type; a higher level replaces it, and an equal or lower
        /// level is ignored.
        /// </summary>
        public void AddProperty(Item.Property property)
        {
            bool exist = false;
            for (int i = 0; i < bestProperty.Count; i++)
            {
                if (bestProperty[i].type == property.type)
                {
                    exist = true;
                    if (property.level > bestProperty[i].level)
                    {
                        bestProperty[i] = property;
                    }
                }
            }
            if (!exist)
            {
                bestProperty.Add(property);
            }
        }

        public void AddEquipment(Item item)
        {
            equipList.Add(item);
        }

        /// <summary>
        /// Order: level data is rebuilt, each non-null equipped item applies its effects, health is
        /// set to the resulting maximum, then best properties apply last. So property effects act
        /// on full health and on the final equipment attributes.
        /// </summary>
        public void ResetEquipmentState()
        {
            ResetData();
            foreach (var item in equipList)
            {
                if (item != null)
                    item.EquipPutOnCallback(this);
            }
            // Equipment changes restore full health, which the properties then adjust.
            attribute.health = attribute.maxHealth;
            for (int i = 0; i < bestProperty.Count; i++)
            {
                bestProperty[i].PutOnCallback(this);
            }
        }


        [Serializable]
        public class LevelupAttribute
        {
            public int startlevel;
            public List<AttributeElement> addAtttibuteList;
        }
        [Serializable]
        public class LevelupSkill
        {
            public int unlocklevel;
            public SkillData skillData;
        }
    }
    /// <summary>
    /// Monster data read by BattleBegin and GetDisplayIcon; the name is what the map shows for a
    /// monster checkpoint.
    /// </summary>
    [Serializable]
    public class Monster
    {
        public int id;
        public string name;
        public CharacterComponent.Attribute attribute;
        public List<SkillData> skillList;
        public string aiKey;
        public GameObject modelPrefab;
        public Texture modelWord;
        public Color modelMainColor;
        public Color modelWordColor;

        public string battleTip01;
        public string battleTip02;
    }


    /// <summary>
    /// Monster encounter group; monsterIds are looked up in monsterConfigDict, and dropKey selects
    /// the DropGroup used on victory.
    /// </summary>
    [Serializable]
    public class MonsterGroup : RandomBlock<string>
    {
        public int minDistance;
        public int maxDistance;

        public string dropKey;
        public int[] monsterIds;

        public MonsterFormation formation;

        /// <summary>
        /// A maxDistance not above minDistance means no upper bound; otherwise the range is
        /// half-open. Example: min 20 and max 0 accept any distance of 20 or more, while min 20 and
        /// max 40 accept 20 through 39.
        /// </summary>
        public bool IsInDistance(int distance)
        {
            if (maxDistance <= minDistance)
            {
                return distance >= minDistance;
            }
            else
            {
                if (distance >= minDistance && distance < maxDistance)
                {
                    return true;
                }
                else { return false; }
            }
        }
    }

    /// <summary>
    /// Loot group chosen by a monster group's dropKey; its extra quality bounds widen the
    /// district's base quality range.
    /// </summary>
    [Serializable]
    public class DropGroup : RandomBlock<string>
    {
        public Item.GenerateConfig itemGenerateConfig;
        public int extraMinQuality;
        public int extraMaxQuality;

    }

    /// <summary>
    /// Pickup group for PickUp checkpoints; its name, when set, labels the checkpoint on the map.
    /// </summary>
    [Serializable]
    public class PickupGroup : RandomBlock<string>
    {
        public int minDistance;
        public int maxDistance;
        public Item.GenerateConfig itemGenerateConfig;
        public string name;
        public int extraMinQuality;
        public int extraMaxQuality;
        /// <summary>
        /// Same distance rule as MonsterGroup.IsInDistance: an open upper end when maxDistance is
        /// not above minDistance, otherwise the range from minDistance up to but excluding
        /// maxDistance.
        /// </summary>
        public bool IsInDistance(int distance)
        {
            if (maxDistance <= minDistance)
            {
                return distance >= minDistance;
            }
            else
            {
                if (distance >= minDistance && distance < maxDistance)
                {
                    return true;
                }
                else { return false; }
            }
        }
    }

    /// <summary>
    /// Weighted entry for empty checkpoints, gated by distance like the other groups.
    /// </summary>
    [Serializable]
    public class MapEmptyGroup
    {
        public int minDistance;
        public int maxDistance;
        public int Weight;

        /// <summary>
        /// The upper bound is open when maxDistance is not greater than minDistance; otherwise
        /// maxDistance itself is excluded.
        /// </summary>
        public bool IsInDistance(int distance)
        {
            if (maxDistance <= minDistance)
            {
                return distance >= minDistance;
            }
            else
            {
                if (distance >= minDistance && distance < maxDistance)
                {
                    return true;
                }
                else { return false; }
            }
        }
    }

    /// <summary>
    /// Map event; eventType picks the branch in RunEvent, and mapPoint is both the offered start
    /// point and the key that IsMapEventPass checks.
    /// </summary>
    [Serializable]
    public class MapEventGroup : RandomBlock<string>
    {
        public int minDistance;
        public int maxDistance;

        public MapEventType eventType;

        public MapStartPoint mapPoint;
        public string gameEventKey;

        /// <summary>
        /// Uses the same half-open rule as the other groups, with no upper limit when maxDistance
        /// is not above minDistance.
        /// </summary>
        public bool IsInDistance(int distance)
        {
            if (maxDistance <= minDistance)
            {
                return distance >= minDistance;
            }
            else
            {
                if (distance >= minDistance && distance < maxDistance)
                {
                    return true;
                }
                else { return false; }
            }
        }
    }
}

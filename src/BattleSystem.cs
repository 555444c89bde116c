/*
 * Runs a turn-based battle on a 5-by-6 grid. InitBattle places monsters as group 1 and living team
 * members as group 0, orders everyone on a speed queue and starts the first round. Each round
 * takes the head of the queue as the acting character. That character picks a skill through the
 * skill board, the auto-release tables or the AI system. ReleaseSkill records the targets and any
 * guards, and the round moves on only when CheckRoundEnd finds every registered round task
 * finished. Damage and healing pass through caster and target hooks and a random spread before
 * they are applied, ProtectBlock chains spread damage to guards, and BattleData shares the same
 * lists and grid map with other code.
 */
namespace Alchemy
{
    using DG.Tweening;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Init stores the component in Instance. Grid, queue and skill state live in fields shared by
    /// every method below, and most round methods read characterInAction without a null check.
    /// </summary>
    public class BattleSystem : BaseSystem
    {
        public static BattleSystem Instance;
        #region 异画部分
        public BattleSceneView battleSceneView;
        public CharacterInfomationView characterInfomationView;

        // 角色实体
        private List<CharacterComponent> characterList;

        // 地图物体内容
        private Dictionary<Vector2Int, CharacterComponent> mapCharaterDict;
        /// <summary>
        /// Holds group 0 characters: team members and group-0 rebirths. groupB holds every other
        /// group. Both lists stay in step with characterList as characters join, die or leave.
        /// </summary>
        private List<CharacterComponent> groupA;
        private List<CharacterComponent> groupB;

        //  游戏战斗系统部分
        private bool inBattle;
        /// <summary>
        /// ReleaseSkill sets this flag and RoundStart clears it. SwitchSkillAutoRelease reads it to
        /// tell whether the acting character still has to choose a skill.
        /// </summary>
        private bool hasReleaseSkillThisRound;
        /// <summary>
        /// Holds -1 until the battle is decided, 0 when group 0 wins, and 1 when group 1 wins or
        /// the party escapes. BattleEnd treats anything other than 0 as a loss.
        /// </summary>
        private int winGroup;

        public delegate void CharacterFun(CharacterComponent character);
        /// <summary>
        /// RunUnActionable runs each of these once on the acting character, one before and one
        /// after its two-second wait, then sets it to null. OnRoundEnd also nulls both, so they
        /// must be assigned again for each round that needs them.
        /// </summary>
        public CharacterFun UnActionableFunBeforeWait;
        public CharacterFun UnActionableFunAfterWait;  // 不能行动时的效果
        /// <summary>
        /// roundTaskDict keeps a count per task. RoundStart registers one SkillRelease01, each
        /// confirmed CharacterOnDead adds one CharacterDead, and CheckRoundEnd advances only when
        /// the dictionary is empty.
        /// </summary>
        public enum RoundTaskEnum
        {
            SkillRelease01, CharacterDead       // 等待技能释放完成、等待角色死亡
        }
        private Dictionary<RoundTaskEnum, int> roundTaskDict;   // 回合中影响步进推进的等待事件。当全部事件完成后再转入下一回合

        // 角色速度相关
        private int maxRoadLength;      // 地图总长度（到达这个长度一个角色行动）
        /// <summary>
        /// Smallest attribute speed at the last ResetCharacterSpeed. It sets both the speed cap
        /// (twice this value) and maxRoadLength (three times it).
        /// </summary>
        private int minSpeed;           // 战斗角色里面最小速度值
        /// <summary>
        /// Null before the first round and after the actor leaves the battle. In both cases
        /// UpdateCharacterInAction takes the queue head without rotating the queue.
        /// </summary>
        private CharacterComponent characterInAction;      // 正在行动的角色
        private Dictionary<CharacterComponent, int> characterRoadDict;     // 角色在时间轴上的位置（值小的角色行动）

        /// <summary>
        /// 角色当前行动速度
        /// </summary>
        private Dictionary<CharacterComponent, int> characterSpeedDict;
        /// <summary>
        /// Kept sorted by ascending characterRoadDict value, with ties placed after earlier
        /// entries. Index 0 is the next character to act.
        /// </summary>
        private List<CharacterComponent> characterQueue;

        // 伤害结算
        private static Dictionary<DamageType, FloatingWordTypeEnum> damageTypeTranDict = new Dictionary<DamageType, FloatingWordTypeEnum>()
        {
            {DamageType.Primary, FloatingWordTypeEnum.PrimaryDamage },
            {DamageType.Water, FloatingWordTypeEnum.WaterDamage },
            {DamageType.Fire, FloatingWordTypeEnum.FireDamage },
            {DamageType.Air, FloatingWordTypeEnum.AirDamage },
            {DamageType.Thunder, FloatingWordTypeEnum.ThunderDamage },
        };

        // 治疗结算
        private static Dictionary<HealType, FloatingWordTypeEnum> healTypeTranDict = new Dictionary<HealType, FloatingWordTypeEnum>()
        {
            {HealType.health, FloatingWordTypeEnum.Heal },
            {HealType.sheild, FloatingWordTypeEnum.Sheild },
        };

        #region 战斗场株渲染管理模块
        public Transform battleScene;
        public Transform rootGrid;
        /// <summary>
        /// tempGrid is the template that InitGrid clones 30 times under rootGrid.
        /// </summary>
        public Transform tempGrid;

        // 格子生成逻辑
        private Dictionary<Vector2Int, Transform> gridDict;
        /// <summary>
        /// Default marks idle grids and Active the acting character's grid. CanSelect marks grids
        /// the previewed skill may target, and Select marks the hovered target or the AOE area.
        /// </summary>
        private enum GridStateEnum
        {
            Default, Active, CanSelect, Select
        }
        /// <summary>
        /// One display color per grid state, looked up by UpdateGridColor.
        /// </summary>
        private static Dictionary<GridStateEnum, Color> gridColorDict = new Dictionary<GridStateEnum, Color>() {
            {GridStateEnum.Default, new Color32(185, 206, 226, 118) },
            {GridStateEnum.Active, new Color32(212, 236, 186,255) },
            {GridStateEnum.CanSelect, new Color32(243, 243, 243, 255) },
            {GridStateEnum.Select, new Color32(119, 201, 224, 255) }
        };

        // 相机初始化
        public Transform cameraRotaTarget;
        /// <summary>
        /// Degrees per second per unit of mouse axis input. InitData overrides it to 800 in the
        /// Windows editor and 100 on Android; other platforms keep the inspector value.
        /// </summary>
        public float cameraRoundSpeed = 800;
        /// <summary>
        /// Pitch limits, compared against the camera's localEulerAngles.x in CameraRotate. Once the
        /// pitch is past a limit, only movement back toward the range is applied.
        /// </summary>
        public float cameraMinAnglesY = 25;
        public float cameraMaxAnglesY = 55;
        /// <summary>
        /// Captured from the main camera in InitScene and restored by ResetCameraPos at each
        /// InitBattle.
        /// </summary>
        private Vector3 defaultCameraPos;
        private Vector3 defaultCameraEulerAngles;
        /// <summary>
        /// Update polls this every frame to decide whether mouse motion rotates the camera.
        /// </summary>
        public bool moveCamera;
        #endregion
        #region 战斗内监听事件
        private SkillData preUseSkillData;       // 预览选择的技能
        /// <summary>
        /// Display state of each of the 30 grids. InitGrid fills it; UpdateActiveCharacterGrid,
        /// SetPreUseSkill and UpdateGridState rewrite it.
        /// </summary>
        private Dictionary<Vector2Int, GridStateEnum> gridStateDict;
        private List<CharacterComponent> preTargetList; // AOE技能预览的目标角色
        private Vector2Int mouseOverPos;    // 鼠标所悬停的格子
        /// <summary>
        /// Null when no skill is previewed, when the hover is on no grid, or when the hovered grid
        /// is not a valid target.
        /// </summary>
        private List<Vector2Int> selectAOEPosList;   // 暂定AOE技能的范围格子
        /// <summary>
        /// Holds the caster, targets and out-of-target guards of skills released this round, passed
        /// to the view's head-board priority list. OnRoundEnd clears it, and it may hold the same
        /// character more than once.
        /// </summary>
        private List<CharacterComponent> activeSkillRelatedCharacter;
        #endregion
        #region 角色view界面显示
        /// <summary>
        /// A first click sets it and a second click on the same character opens the detail panel.
        /// Auto-release also aims at it when it is set.
        /// </summary>
        private CharacterComponent selectCharacter;     // 目前左侧显示角色信息面板的角色
        #endregion
        #region 技能施放中间成员
        /// <summary>
        /// One ProtectBlock per character that has taken part in a link. AddProtectLink creates
        /// blocks as needed, and they are only dropped in EndBattle.
        /// </summary>
        public Dictionary<CharacterComponent, ProtectBlock> protectLinks; // 保护链记录
        private List<CharacterComponent> activeGuardList;        // 生效的保护角色列表
        /// <summary>
        /// Filled by UpdateActiveGuardList so that ReleaseSkill can also show the head boards of
        /// guards the skill did not aim at.
        /// </summary>
        private List<CharacterComponent> guardOutOfTargetList;   // 生效的保护角色中原本不在技能目标范围的角色
        #endregion

        #region 技能智能释放相关
        /// <summary>
        /// 冒险者的技能释放表
        /// </summary>
        public Dictionary<Adventurer, List<SkillData>> adventurersAutoSkillTables;
        public enum SkillPriorityEnum
        {
            Positive, Passive, Mandatory   // 积极开使用技能，如伤害、治疗，延后使用技能，如buff、debuff等, 强制开使用技能, 特别类型技能，如建筑等
        }
        /// <summary>
        /// Priority of each skill in the auto tables. GetAutoReleaseSkill indexes it for every
        /// skill it walks, so every listed skill needs an entry. AddAutoSkill starts new skills at
        /// Positive.
        /// </summary>
        public Dictionary<SkillData, SkillPriorityEnum> skillPriorityDict;
        /// <summary>
        /// Only consulted for group 0 actors; other groups always go through AISystem.
        /// </summary>
        public bool autoReleaseSkill = false;    // 自动释放技能开关
        #endregion

        /// <summary>
        /// 逻辑数据
        /// </summary>
        public BattleData battleData;
        #endregion

        /// <summary>
        /// Order matters here: InitData creates the dictionaries that ResetMapPos and InitGrid,
        /// called from InitScene, fill, and InitEvent needs characterInfomationView.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            necessaryComponent = new string[] { "CharacterComponent" };
            base.Init();
            InitData();
            InitScene();
            InitEvent();
        }

        /// <summary>
        /// Creates every collection once. InitBattle and EndBattle reuse and clear these same
        /// instances rather than replacing them, so BattleData and the characters holding it keep
        /// referring to live data.
        /// </summary>
        private void InitData()
        {
            characterList = new List<CharacterComponent>();
            characterRoadDict = new Dictionary<CharacterComponent, int>();
            characterSpeedDict = new Dictionary<CharacterComponent, int>();
            characterQueue = new List<CharacterComponent>();
            groupA = new List<CharacterComponent>();
            groupB = new List<CharacterComponent>();

            gridDict = new Dictionary<Vector2Int, Transform>();
            gridStateDict = new Dictionary<Vector2Int, GridStateEnum>();

            roundTaskDict = new Dictionary<RoundTaskEnum, int>();
            preTargetList = new List<CharacterComponent>();
            activeSkillRelatedCharacter = new List<CharacterComponent>();
            mapCharaterDict = new Dictionary<Vector2Int, CharacterComponent>();
            battleData = new BattleData(characterList, mapCharaterDict, groupA, groupB);

            protectLinks = new Dictionary<CharacterComponent, ProtectBlock>();
            activeGuardList = new List<CharacterComponent>();
            guardOutOfTargetList = new List<CharacterComponent>();

            adventurersAutoSkillTables = new Dictionary<Adventurer, List<SkillData>>();
            skillPriorityDict = new Dictionary<SkillData, SkillPriorityEnum>();

            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                cameraRoundSpeed = 800;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                cameraRoundSpeed = 100;
            }
        }

        /// <summary>
        /// closeCB fires when the detail panel closes and restores the battle view that
        /// OnClickCharacter shrank.
        /// </summary>
        private void InitEvent()
        {
            characterInfomationView.closeCB += ScaleDisplayBattleView;
        }
        #region 开始战斗、回合开始和技能施放
        /// <summary>
        /// 初始化场景角色,开始回合
        /// </summary>
        public void InitBattle(List<Monster> monster, List<Vector2Int> monsterPos, List<Adventurer> adventurer, List<Vector2Int> adventurerPos)
        {
            // Order matters: characters must be on characterList before ResetCharacterSpeed
            // measures speeds. Speeds and maxRoadLength must exist before ResetSpeedQueue orders
            // the queue, and RoundStart needs the queue to pick the first actor. battleData is
            // rebuilt around the same list and map instances.
            battleData = new BattleData(characterList, mapCharaterDict, groupA, groupB);
            AddMonsterGroup(monster, monsterPos);
            AddTeamMember(adventurer, adventurerPos);
            InitCharacterState();
            ResetCharacterSpeed();
            ResetSpeedQueue();
            battleScene.gameObject.SetActive(true);
            ResetCameraPos();
            battleSceneView.OpenView();
            RoundStart();
            UpdateCharacterArrow();
            // winGroup and inBattle are set only after RoundStart returns, so during the first
            // RoundStart inBattle still holds its previous value.
            winGroup = -1;
            inBattle = true;
        }
        /// <summary>
        /// 角色战前初始化
        /// </summary>
        private void InitCharacterState()
        {
            // Calls BattleStartCallback on each character once, after both groups are placed.
            foreach (var character in characterList)
            {
                character.BattleStartCallback();
            }
        }
        /// <summary>
        /// 移出角色
        /// </summary>
        /// <param name="characterComponent"></param>
        private void RemoveCharacter(CharacterComponent characterComponent)
        {
            // A body kept on the field by SetCharacterDead has already left the lists and the view.
            bool onList = characterList.Remove(characterComponent);
            characterRoadDict.Remove(characterComponent);
            characterSpeedDict.Remove(characterComponent);
            characterQueue.Remove(characterComponent);
            // The grid entry is set to null rather than removed, so later lookups by position
            // still find the key.
            mapCharaterDict[characterComponent.GetSelfLogicPos()] = null;
            if (onList)
            {
                battleSceneView.RemoveCharacter(characterComponent);
            }
            groupB.Remove(characterComponent);
            groupA.Remove(characterComponent);
            // Only group 0 characters get BattleEndCallback, here, once: when they leave the
            // battle or when EndBattle removes them.
            if (characterComponent.group == 0)
            {
                characterComponent.BattleEndCallback();
            }
            if (characterInAction == characterComponent)
            {
                characterInAction = null;
            }
            if (selectCharacter == characterComponent)
            {
                selectCharacter = null;
                battleSceneView.HideCharacterTip();
            }
            Entity entity = characterComponent.GetEntity();
            // Kills the looping rotation tween on the selection arrow before the entity is
            // disabled and destroyed.
            entity.transform.Find("select").DOKill();
            entity.gameObject.SetActive(false);
            ECSBaseTool.Instance.DestroyEntity(entity);
        }

        /// <summary>
        /// 设置角色为死亡状态，移出战斗信息
        /// </summary>
        /// <param name="character"></param>
        public void SetCharacterDead(CharacterComponent character)
        {
            // Unlike RemoveCharacter, this keeps the mapCharaterDict entry and the entity, so the
            // body still occupies its cell and can come back through SetCharacterRebirth. No
            // BattleEndCallback runs here.
            characterList.Remove(character);
            characterRoadDict.Remove(character);
            characterSpeedDict.Remove(character);
            characterQueue.Remove(character);
            battleSceneView.RemoveCharacter(character);
            groupB.Remove(character);
            groupA.Remove(character);
            // As in RemoveCharacter: the acting character has left the queue, so the next round
            // takes the head as it stands.
            if (characterInAction == character)
            {
                characterInAction = null;
            }
        }
        /// <summary>
        /// 允许角色复活，将角色移入战斗
        /// </summary>
        /// <param name="character"></param>
        public void SetCharacterRebirth(CharacterComponent character)
        {
            // The character joins characterList first so that the ResetCharacterSpeed run inside
            // AdjustCharacterSpeed includes it. PutIntoQueue then places it by the resulting
            // speed. A body kept by SetCharacterDead still has its mapCharaterDict entry, so the
            // position is not registered again here.
            characterList.Add(character);
            if (character.group == 0)
            {
                groupA.Add(character);
            }
            else
            {
                groupB.Add(character);
            }
            AdjustCharacterSpeed(character, (int)character.attribute.speed);
            PutIntoQueue(character);
            battleSceneView.InitAllBloodLines();
        }

        /// <summary>
        /// 走到战斗结算界面后，移除角色
        /// </summary>
        public void EndBattle()
        {
            // Bodies kept on the field by SetCharacterDead are not in characterList; they are
            // removed and destroyed too.
            foreach (var body in new List<CharacterComponent>(mapCharaterDict.Values))
            {
                if (body != null && !characterList.Contains(body))
                {
                    RemoveCharacter(body);
                }
            }
            // Walks backwards because RemoveCharacter removes each character from characterList
            // during the loop.
            for (int i = characterList.Count - 1; i >= 0; i--)
            {
                RemoveCharacter(characterList[i]);
            }
            minSpeed = 9999;
            characterInAction = null;
            // These clears catch anything the removal loops left, and ResetMapPos sets all 30
            // cells back to null.
            characterList.Clear();
            characterRoadDict.Clear();
            characterSpeedDict.Clear();
            characterQueue.Clear();
            groupA.Clear();
            groupB.Clear();
            ResetMapPos();
            battleScene.gameObject.SetActive(false);
            battleSceneView.EndBattle();
            battleSceneView.gameObject.SetActive(false);
            // Protect links end only here, so links made in one battle never carry into the next.
            protectLinks.Clear();
            activeGuardList.Clear();
            guardOutOfTargetList.Clear();
        }

        /// <summary>
        /// 添加怪物人机到战斗数据当中
        /// </summary>
        public void AddMonsterGroup(List<Monster> monsters, List<Vector2Int> monsterPos)
        {
            // monsters[i] is placed at monsterPos[i]. That position must be one of the 30 grid
            // keys (x 1–5, y 1–6) or the gridDict lookup throws. The model is parented under that
            // grid's rootCharacter child.
            for (int i = 0; i < monsters.Count; i++)
            {
                Monster monster = monsters[i];
                Vector2Int monsterSelfLogicPos = monsterPos[i];
                GameObject charaterModel = monster.modelPrefab;
                Transform characterObj = gridDict[monsterSelfLogicPos].Find("rootCharacter");
                Entity entity = Instantiate(charaterModel, characterObj).GetComponent<Entity>();
                CharacterComponent character = (CharacterComponent)entity.GetIComponent("CharacterComponent");
                // 分配怪物魔宠房间信息战斗角色相关数据初始化
                character.FromMonsterBattleStart(monster, entity, monsterSelfLogicPos, 1, battleData);
                // 注册角色战斗数据
                characterList.Add(character);
                // Registers the occupant by position. A second character at the same position
                // replaces the first in the map, but both stay on characterList.
                mapCharaterDict[monsterSelfLogicPos] = character;
                groupB.Add(character);
            }
        }
        /// <summary>
        /// 添加队友（冒险者+魔宠）到战斗数据中
        /// </summary>
        /// <param name="members"></param>
        /// <param name="memberPos"></param>
        public void AddTeamMember(List<Adventurer> members, List<Vector2Int> memberPos)
        {
            for (int i = 0; i < members.Count; i++)
            {
                Adventurer adventurer = members[i];
                // Adventurers with zero or less health are skipped, but i still indexes memberPos.
                // Each position therefore stays paired with its own adventurer, and the skipped
                // adventurer's cell stays empty.
                if (adventurer.attribute.health <= 0)
                {
                    continue;
                }
                Vector2Int adventurerSelfLogicPos = memberPos[i];
                // Unlike monsters, whose model comes from the monster itself, the model comes from
                // the exploration config for the adventurer's characterID.
                GameObject charaterModel = ExplorationSystem.Instance.characterConfigDict[adventurer.characterID].modelPrefab;
                Transform characterObj = gridDict[adventurerSelfLogicPos].Find("rootCharacter");
                Entity entity = Instantiate(charaterModel, characterObj).GetComponent<Entity>();
                CharacterComponent character = (CharacterComponent)entity.GetIComponent("CharacterComponent");
                // 分配玩家角色信息战斗角色相关数据初始化
                character.FromTeamMemberBattleStart(adventurer, entity, adventurerSelfLogicPos, 0, battleData);
                // 注册角色战斗数据
                characterList.Add(character);
                mapCharaterDict[adventurerSelfLogicPos] = character;                       // 注册角色状态
                groupA.Add(character);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; it changes as characters die, leave or return.
        /// </summary>
        public List<CharacterComponent> GetAllCharacters()
        {
            return characterList;
        }
        /// <summary>
        /// 清空角色在地图上的位置信息
        /// </summary>
        private void ResetMapPos()
        {
            // Covers the same key set as InitGrid, x 1 to 5 and y 1 to 6, so every cell has a key
            // that holds null when empty. Vector2Int.zero is never a key, and SetMouseOverGrid
            // uses it to mean no hovered grid.
            for (int i = 1; i <= 6; i++)
            {
                for (int j = 1; j <= 5; j++)
                {
                    mapCharaterDict[new Vector2Int(j, i)] = null;
                }
            }
        }
        /// <summary>
        /// 一回合开始逻辑
        /// </summary>
        private void RoundStart()
        {
            // UpdateCharacterInAction must run first because the grid highlight and the view use
            // the new actor. The round task reset follows.
            hasReleaseSkillThisRound = false;
            UpdateCharacterInAction();
            UpdateActiveCharacterGrid();
            UpdateGridColor();
            ResetRoundTaskInRoundStart();       // 回合开始 
            battleSceneView.ShowCharacterInAction(characterInAction);
            bool isSkip = false;
            characterInAction.OnRoundStart(ref isSkip);
            // When OnRoundStart reports a skip, nothing here moves the round on. The pending
            // SkillRelease01 task holds CheckRoundEnd until something finishes it.
            if (isSkip)
            {
                return;
            }
            CheckActionable();
        }

        public void CheckActionable()
        {
            // The actor's CheckActionableFun may clear isActionable; without a hook the actor
            // always acts. An unactionable actor goes to the RunUnActionable coroutine, which
            // finishes the round task itself.
            bool isActionable = true;
            if (characterInAction.CheckActionableFun != null)
            {
                characterInAction.CheckActionableFun(characterInAction, ref isActionable);
                if (!isActionable)
                {
                    StartCoroutine(RunUnActionable());
                    return;
                }
            }
            CharacterActing();
        }

        private void CharacterActing()
        {
            // Group 0 actors either auto-release or wait on the skill board; any other group is
            // handed to AISystem.
            if (characterInAction.group == 0)
            {
                if (autoReleaseSkill)
                {
                    SkillData autoSkill = null;
                    Vector2Int defaultSelectPos;
                    // With a selected character, the auto skill is aimed at it first. If no skill
                    // fits and it is an enemy, a normal attack targets it. If no skill fits and it
                    // is an ally, the general choice and the skill's own AI targeting are used. If
                    // a skill fits, it is released at the selected character's position.
                    if (selectCharacter != null)
                    {
                        autoSkill = GetAutoReleaseSkill(characterInAction, selectCharacter);
                        if (autoSkill == null && selectCharacter.group != characterInAction.group)
                        {
                            // A new SkillData with only skillKey set serves as the fallback normal
                            // attack.
                            autoSkill = new SkillData() { skillKey = SkillEnum.Skill01_NormalAttack };
                            defaultSelectPos = selectCharacter.GetSelfLogicPos();
                        }
                        else if (autoSkill == null)
                        {
                            autoSkill = GetAutoReleaseSkill(characterInAction);
                            if (autoSkill == null)
                            {
                                autoSkill = new SkillData() { skillKey = SkillEnum.Skill01_NormalAttack };
                            }
                            defaultSelectPos = autoSkill.GetSkill().AISelectTarget(autoSkill, characterInAction);
                        }
                        else
                        {
                            defaultSelectPos = selectCharacter.GetSelfLogicPos();
                        }
                    }
                    else
                    {
                        autoSkill = GetAutoReleaseSkill(characterInAction);
                        if (autoSkill == null)
                        {
                            autoSkill = new SkillData() { skillKey = SkillEnum.Skill01_NormalAttack };
                        }
                        defaultSelectPos = autoSkill.GetSkill().AISelectTarget(autoSkill, characterInAction);
                    }
                    ReleaseSkill(defaultSelectPos, autoSkill, characterInAction);
                }
                else
                {
                    // Manual play: the round waits until SkillSelectTarget calls ReleaseSkill for
                    // a valid grid.
                    battleSceneView.UpdateCharacterSkillBoard(characterInAction);
                    battleSceneView.OpenSkillBoard();
                }
            }
            else
            {
                AISystem.Instance.CharacterAIRun(characterInAction);
            }
        }

        private IEnumerator RunUnActionable()
        {
            // Each hook runs once on the acting character and is cleared right after it runs.
            if (UnActionableFunBeforeWait != null)
            {
                UnActionableFunBeforeWait(characterInAction);
                UnActionableFunBeforeWait = null;
            }
            // The pause happens while SkillRelease01 is still registered, so CheckRoundEnd cannot
            // advance the round in the meantime. Afterwards the task is finished here in place of
            // a skill release.
            yield return new WaitForSeconds(2f);
            if (UnActionableFunAfterWait != null)
            {
                UnActionableFunAfterWait(characterInAction);
                UnActionableFunAfterWait = null;
            }
            FinishRoundTask(RoundTaskEnum.SkillRelease01);
            CheckRoundEnd();
        }
        /// <summary>
        /// 现身说法释放技能。释放技能后进入角色释放技能任务执行，待角色技能完成后，进入新的回合
        /// </summary>
        /// <param name="targetPos">目标逻辑坐标</param>
        /// <param name="skillData">技能逻辑数据</param>
        /// <param name="caster">施法角色逻辑数据</param>
        public void ReleaseSkill(Vector2Int targetPos, SkillData skillData, CharacterComponent caster)
        {
            // The skillDict indexer throws for a skillKey with no registered SkillBase.
            SkillBase skill = SkillBase.skillDict[skillData.skillKey];
            // 目标选择
            List<CharacterComponent> targetList = GetSkillTarget(targetPos, skillData, caster);
            // 施法者选定技能施法数据及目标
            caster.SetReleasingSkillData(targetPos, skillData, targetList);
            // 标记保护角色目标参数
            UpdateActiveGuardList(targetList);
            // 施法者角色动作状态更新
            ((ActionStateComponent)caster.GetEntity().GetIComponent("ActionStateComponent")).AddActionKey(skill.actionStateKey);
            // 技能信息渲染
            activeSkillRelatedCharacter.AddRange(guardOutOfTargetList);
            // Out-of-target guards, targets and the caster all join the head-board priority list.
            // The list grows across calls until OnRoundEnd clears it.
            activeSkillRelatedCharacter.AddRange(targetList);
            activeSkillRelatedCharacter.Add(caster);
            battleSceneView.AddPriorityHBList(activeSkillRelatedCharacter);
            battleSceneView.CloseSkillBoard();
            string actingWord = caster.charName + "使用" + skillData.GetName();
            battleSceneView.ShowActingWord(actingWord);
            // ReleaseSkill does not finish SkillRelease01. The round moves on only after
            // FinishRoundTask is called for it and CheckRoundEnd runs.
            hasReleaseSkillThisRound = true;
        }
        /// <summary>
        /// 返回施法者对cklickpos释放技能skilldata时，能释放成功的逻辑目标列表
        /// </summary>
        /// <param name="targetPos">目标逻辑坐标</param>
        /// <param name="skillData">技能施法数据</param>
        /// <param name="caster">施法者角色</param>
        /// <returns></returns>
        public List<CharacterComponent> GetSkillTarget(Vector2Int targetPos, SkillData skillData, CharacterComponent caster)
        {
            List<CharacterComponent> targetList = new List<CharacterComponent>();
            SkillBase skill = SkillBase.skillDict[skillData.skillKey];
            // Single-target skills take whatever occupies targetPos. AOE skills take every
            // occupied position in the skill's area that also passes IsSkillTarget for the acting
            // character. Other target types yield an empty list.
            if (skill.targetType == SkillBase.TargetTypeEnum.SingleEnemy || skill.targetType == SkillBase.TargetTypeEnum.SinglePartner)
            {
                targetList.Add(mapCharaterDict[targetPos]);
            }
            else if (skill.targetType == SkillBase.TargetTypeEnum.MultiEnemy || skill.targetType == SkillBase.TargetTypeEnum.MultiPartner)
            {
                List<Vector2Int> posList = skillData.GetAOEPosList(caster, targetPos);
                foreach (var pos in posList)
                {
                    if (skillData.IsSkillTarget(characterInAction, pos) && mapCharaterDict[pos] != null)
                    {
                        targetList.Add(mapCharaterDict[pos]);
                    }
                }
            }
            return targetList;
        }
        /// <summary>
        /// 重置回合中要执行的任务表。技能释放默认添加1
        /// </summary>
        private void ResetRoundTaskInRoundStart()
        {
            // Clearing drops any leftover CharacterDead counts. Then one SkillRelease01 is
            // registered, so every round waits for a skill release or the unactionable path.
            roundTaskDict.Clear();
            RegisterRoundTask(RoundTaskEnum.SkillRelease01);
        }
        /// <summary>
        /// 回合切换，开启新的回合
        /// </summary>
        public void CheckRoundEnd()
        {
            // Only an empty task table ends the round; a call made while tasks are pending does
            // nothing. Any code that finishes a task can therefore call this, and only the last
            // call takes effect.
            if (roundTaskDict.Count == 0)
            {
                if (CheckBattleEnd())
                {
                    // OnRoundEnd runs before BattleEnd or RoundStart, so the outgoing actor's
                    // OnRoundEnd fires before the queue rotates.
                    OnRoundEnd();
                    BattleEnd();
                }
                else
                {
                    OnRoundEnd();
                    RoundStart();
                }
            }
        }
        /// <summary>
        /// 请求逃跑事件
        /// </summary>
        public void BattleEscape()
        {
            // Escape ends the battle at once as a group-1 win, which BattleEnd reports as a loss.
            // Pending round tasks are not checked.
            winGroup = 1;
            OnRoundEnd();
            BattleEnd();
        }
        public void RegisterRoundTask(RoundTaskEnum roundTask)
        {
            // Example: a skill that kills two characters leaves SkillRelease01 at 1 and
            // CharacterDead at 2; three FinishRoundTask calls empty the table.
            if (!roundTaskDict.ContainsKey(roundTask))
            {
                roundTaskDict[roundTask] = 1;
            }
            else
            {
                roundTaskDict[roundTask] += 1;
            }
        }

        public void FinishRoundTask(RoundTaskEnum roundTask)
        {
            // Expects a matching earlier RegisterRoundTask; the indexer throws when the key is
            // absent. A count that reaches zero removes the key, and the missing key is what
            // CheckRoundEnd tests for.
            roundTaskDict[roundTask] -= 1;
            if (roundTaskDict[roundTask] <= 0)
            {
                roundTaskDict.Remove(roundTask);
            }
        }
        /// <summary>
        /// 回合结束逻辑
        /// </summary>
        private void OnRoundEnd()
        {
            // Clears the per-round state: the related-character list, both unactionable hooks,
            // head-board priorities and the acting word. Then the actor runs its own round end.
            // characterInAction is null here when the actor left the battle during the round.
            activeSkillRelatedCharacter.Clear();
            UnActionableFunBeforeWait = null;
            UnActionableFunAfterWait = null;
            battleSceneView.ClearPriorityHBList();
            battleSceneView.HideActingWord();
            if (characterInAction != null)
            {
                characterInAction.OnRoundEnd();
            }
        }
        /// <summary>
        /// 角色死亡
        /// </summary>
        /// <param name="character"></param>
        public void CharacterOnDead(CharacterComponent character)
        {
            // A character already marked dead is ignored, so repeated hits register only one
            // CharacterDead task.
            if (character.isDead)
            {
                return;
            }
            bool deadContinue = true;
            bool moveOut = true;
            // onDeadFun may clear deadContinue to keep the character alive, which registers no
            // task and leaves isDead false. It may also clear moveOut, so that a later
            // CheckRemoveCharater keeps the body on the field.
            if (character.onDeadFun != null)
            {
                character.onDeadFun(character, characterInAction, ref moveOut, ref deadContinue);       // BUFF效果死亡延迟
            }
            character.isDead = deadContinue;
            character.moveOut = moveOut;
            // A confirmed death plays the Dead action and holds the round open until
            // FinishRoundTask(CharacterDead) is called.
            if (deadContinue)
            {
                ((ActionStateComponent)character.GetEntity().GetIComponent("ActionStateComponent")).AddActionKey("Dead");
                RegisterRoundTask(RoundTaskEnum.CharacterDead);       // 等待任务
            }
        }

        public void CheckRemoveCharater(CharacterComponent character)
        {
            // moveOut true destroys the character through RemoveCharacter; false keeps the body on
            // its grid through SetCharacterDead.
            if (character.moveOut)
            {
                RemoveCharacter(character);
            }
            else
            {
                SetCharacterDead(character);
            }
        }
        /// <summary>
        /// 检查战斗是否胜利
        /// </summary>
        /// <returns></returns>
        public bool CheckBattleEnd()
        {
            // A side with no members left loses. Group 0 is checked first, so if both are empty
            // group 1 wins.
            if (groupA.Count == 0)
            {
                winGroup = 1;
                return true;
            }
            else if (groupB.Count == 0)
            {
                winGroup = 0;
                return true;
            }
            // Characters marked isDead still sit in the groups until they are removed, so a side
            // whose members are all dead also loses.
            bool isPartnerAllDead = true;
            foreach (var character in groupA)
            {
                if (!character.isDead)
                {
                    isPartnerAllDead = false;
                }
            }
            if (isPartnerAllDead)
            {
                winGroup = 1;
                return true;
            }
            isPartnerAllDead = true;
            foreach (var character in groupB)
            {
                if (!character.isDead)
                {
                    isPartnerAllDead = false;
                }
            }
            if (isPartnerAllDead)
            {
                winGroup = 0;
                return true;
            }
            return false;
        }

        private void BattleEnd()
        {
            // winGroup 0 reports a win; 1 and the undecided -1 both report a loss.
            if (winGroup == 0)
            {
                ExplorationSystem.Instance.BattleEnd(true);
            }
            else
            {
                ExplorationSystem.Instance.BattleEnd(false);
            }
            // Clearing inBattle stops SwitchSkillAutoRelease from acting on the finished battle.
            inBattle = false;
        }
        #endregion
        #region 角色速度轴处理（速度轴逻辑和显示方面）
        /// <summary>
        /// 初始化角色速度轴信息
        /// </summary>
        private void ResetCharacterSpeed()
        {
            // Example: speeds 10, 15 and 30 give minSpeed 10, a cap of 20 and maxRoadLength 30, so
            // the stored speeds become 10, 15 and 20. Speeds are truncated to int.
            minSpeed = 99999;
            int maxSpeed = 0;
            foreach (var character in characterList)
            {
                if (character.attribute.speed > maxSpeed)
                {
                    maxSpeed = (int)character.attribute.speed;
                }
                if (character.attribute.speed < minSpeed)
                {
                    minSpeed = (int)character.attribute.speed;
                }
            }
            int maxAdjustSpeed = minSpeed * 2;
            // With the cap at twice minSpeed and the road at three times it, a character queued
            // with no adjustment gets a road value between minSpeed and twice minSpeed.
            maxRoadLength = minSpeed * 3;
            foreach (var character in characterList)
            {
                characterSpeedDict[character] = (int)Mathf.Min(maxAdjustSpeed, character.attribute.speed);
            }
        }
        /// <summary>
        /// 初始化速度队列逻辑
        /// </summary>
        private void ResetSpeedQueue()
        {
            foreach (var character in characterList)
            {
                // Characters already queued keep their place; only missing ones are inserted.
                if (!characterQueue.Contains(character))
                {
                    PutIntoQueue(character);
                }
            }
            battleSceneView.InitCharacterQueue(characterQueue);
        }
        /// <summary>
        /// 跟新速度队列，将角色放入相应位置
        /// </summary>
        /// <param name="characterComponent">角色对象</param>
        /// <param name="adjustSpeed">调整速度</param>
        private int PutIntoQueue(CharacterComponent characterComponent, int adjustSpeed = 0)
        {
            int insertIndex = 0;
            // The road value is maxRoadLength minus (stored speed + adjustSpeed), and smaller
            // values act sooner. With maxRoadLength 30, speed 20 gives 10 and speed 15 gives 15.
            // The new entry goes before the first strictly larger value, so on a tie it goes after
            // those already queued.
            int adjustRoadLength = maxRoadLength - (characterSpeedDict[characterComponent] + adjustSpeed);
            // An empty queue simply takes the character at index 0.
            if (characterQueue.Count == 0)
            {
                characterQueue.Add(characterComponent);
                characterRoadDict[characterComponent] = adjustRoadLength;
                return insertIndex;
            }
            characterRoadDict[characterComponent] = adjustRoadLength;
            for (int i = 0; i < characterQueue.Count; i++)
            {
                if (adjustRoadLength < characterRoadDict[characterQueue[i]])
                {
                    characterQueue.Insert(i, characterComponent);
                    insertIndex = i;
                    break;
                }
                // If the last entry is reached without finding a larger value, the character is
                // appended at the end.
                if (i == characterQueue.Count - 1)
                {
                    characterQueue.Add(characterComponent);
                    insertIndex = characterQueue.Count;
                    break;
                }
            }
            return insertIndex;
        }
        /// <summary>
        /// 回合开始时，从速队当中更新行动角色
        /// </summary>
        private void UpdateCharacterInAction()
        {
            // The first round of a battle takes the head as it stands. Later rounds remove the
            // head, which is the previous actor, reinsert it by its full road value and take the
            // new head.
            if (characterInAction == null)
            {
                characterInAction = characterQueue[0];
                battleSceneView.QueueMoveToRightPlace(characterQueue);
            }
            else
            {
                characterQueue.RemoveAt(0);
                int insertIndex = PutIntoQueue(characterInAction);
                battleSceneView.ReputHeadIntoQueue(characterInAction, insertIndex, characterQueue);
                characterInAction = characterQueue[0];
            }
            // All road values are shifted down by the new actor's value, so the actor sits at 0.
            // Example from roads 10, 15, 20: the first actor shifts them to 0, 5, 10. Next round
            // it is reinserted at 30 − 20 = 10, after the existing 10, giving 5, 10, 10, which
            // shift to 0, 5, 5.
            int min = characterRoadDict[characterInAction];
            foreach (var character in characterQueue)
            {
                characterRoadDict[character] = characterRoadDict[character] - min;
            }
        }

        /// <summary>
        /// 调整角色速度
        /// </summary>
        /// <param name="character"></param>
        /// <param name="speed"></param>
        public void AdjustCharacterSpeed(CharacterComponent character, int speed)
        {
            // ResetCharacterSpeed runs right after this. It recomputes minSpeed, maxRoadLength and
            // the capped stored speed of every character on characterList from attribute.speed.
            // Queue order is untouched until the next PutIntoQueue.
            characterSpeedDict[character] = speed;
            ResetCharacterSpeed();
        }

        public int GetCharacterSpeed(CharacterComponent character)
        {
            // Returns 0 for characters not in the speed table, such as those that have died or
            // left.
            if (characterSpeedDict.ContainsKey(character))
            {
                return characterSpeedDict[character];
            }
            return 0;
        }
        #endregion
        #region 伤害结算
        public void DamageSettle(CharacterComponent target, SkillData skillData, CharacterComponent caster, float damage, DamageType damageType)
        {
            // 伤害发起者结算：
            float amount = damage;
            // Hooks run in a fixed order: the caster's BeforeDamageFun_1 and _2 with the last
            // argument false, then the target's with true. Each can change the amount and the
            // damage type by ref. Resistance and the random spread follow, then TakeDamage, then
            // the After hooks, which can still change the amount shown.
            if (caster.BeforeDamageFun_1 != null)
            {
                caster.BeforeDamageFun_1(skillData, target, caster, ref amount, ref damageType, false);
            }
            if (caster.BeforeDamageFun_2 != null)
            {
                caster.BeforeDamageFun_2(skillData, target, caster, ref amount, ref damageType, false);
            }
            // 伤害受击者结算：
            if (target.BeforeDamageFun_1 != null)
            {
                target.BeforeDamageFun_1(skillData, target, caster, ref amount, ref damageType, true);
            }
            if (target.BeforeDamageFun_2 != null)
            {
                target.BeforeDamageFun_2(skillData, target, caster, ref amount, ref damageType, true);
            }
            // 属性结算：
            ResistanceCalculate(target, ref amount, damageType);
            // Example: 100 fire damage against fireResistance 20 becomes 80, then lands between 74
            // and 86 after the spread.
            SettleAmountRandomAdjust(ref amount);
            // 真实伤害结算：
            target.TakeDamage(amount, damageType);
            // 伤害后续结算：
            if (caster.AfterDamageFun != null)
            {
                caster.AfterDamageFun(skillData, target, caster, ref amount, ref damageType, false);
            }
            if (target.AfterDamageFun != null)
            {
                target.AfterDamageFun(skillData, target, caster, ref amount, ref damageType, true);
            }
            // 技能结算效果再次显示
            battleSceneView.AddPriorityHBList(target);
            battleSceneView.AddPriorityHBList(caster);
            // The floating number is the amount after the After hooks, truncated by the int cast,
            // so 85.9 shows as 85. The damage type must be one of the five mapped types or the
            // lookup throws.
            battleSceneView.PlayFloatingWord(target, (int)amount, damageTypeTranDict[damageType]);
            battleSceneView.UpdateBloodLineValue(target);
            battleSceneView.UpdateBloodLineValue(caster);
        }
        /// <summary>
        /// 极简伤害结算
        /// </summary>
        /// <param name="target"></param>
        /// <param name="damage"></param>
        /// <param name="damageType"></param>
        public void DamageSettle(CharacterComponent target, float damage, DamageType damageType)
        {
            // Skips every hook and involves no caster, for damage with no source character;
            // resistance and the spread still apply.
            float amount = damage;
            ResistanceCalculate(target, ref amount, damageType);
            SettleAmountRandomAdjust(ref amount);
            target.TakeDamage(amount, damageType);
            battleSceneView.AddPriorityHBList(target);
            battleSceneView.PlayFloatingWord(target, (int)amount, damageTypeTranDict[damageType]);
            battleSceneView.UpdateBloodLineValue(target);
        }
        #endregion
        #region 治疗结算
        public void HealSettle(CharacterComponent target, SkillData skillData, CharacterComponent caster, float healAmount, HealType healType)
        {
            // Uses the same hook order as DamageSettle but has no resistance step, so only the
            // random spread changes the amount between the hooks and TakeHealing.
            float amount = healAmount;
            if (caster.BeforeHealFun_1 != null)
            {
                caster.BeforeHealFun_1(skillData, target, caster, ref amount, ref healType, false);
            }
            if (caster.BeforeHealFun_2 != null)
            {
                caster.BeforeHealFun_2(skillData, target, caster, ref amount, ref healType, false);
            }
            // 伤害受击者结算：
            if (target.BeforeHealFun_1 != null)
            {
                target.BeforeHealFun_1(skillData, target, caster, ref amount, ref healType, true);
            }
            if (target.BeforeHealFun_2 != null)
            {
                target.BeforeHealFun_2(skillData, target, caster, ref amount, ref healType, true);
            }
            // 属性结算：
            SettleAmountRandomAdjust(ref amount);
            // 真实伤害结算：
            target.TakeHealing(amount, healType);
            // 伤害后续结算：
            if (caster.AfterHealFun != null)
            {
                caster.AfterHealFun(skillData, target, caster, ref amount, ref healType, false);
            }
            if (target.AfterHealFun != null)
            {
                target.AfterHealFun(skillData, target, caster, ref amount, ref healType, true);
            }
            battleSceneView.AddPriorityHBList(target);
            battleSceneView.AddPriorityHBList(caster);
            // healTypeTranDict covers health and sheild only; any other heal type makes this
            // lookup throw.
            battleSceneView.PlayFloatingWord(target, (int)amount, healTypeTranDict[healType]);
            battleSceneView.UpdateBloodLineValue(target);
            battleSceneView.UpdateBloodLineValue(caster);
        }

        public void HealSettle(CharacterComponent target, float healAmount, HealType healType)
        {
            // Hook-free healing; the spread changes the parameter in place before it is applied
            // and shown.
            SettleAmountRandomAdjust(ref healAmount);
            target.TakeHealing(healAmount, healType);
            battleSceneView.AddPriorityHBList(target);
            battleSceneView.PlayFloatingWord(target, (int)healAmount, healTypeTranDict[healType]);
            battleSceneView.UpdateBloodLineValue(target);
        }
        #endregion
        #region 伤害辅助方法
        /// <summary>
        /// 属性抗性按比例降低伤害
        /// </summary>
        /// <param name="target"></param>
        /// <param name="amount"></param>
        /// <param name="damageType"></param>
        public void ResistanceCalculate(CharacterComponent target, ref float amount, DamageType damageType)
        {
            // Each damage type uses its own resistance as a percentage: amount × (100 −
            // resistance) / 100. Resistance 100 removes all damage and 0 leaves it unchanged.
            // Types other than the five listed pass through unchanged.
            CharacterComponent.Attribute attribute = target.attribute;
            if (damageType == DamageType.Primary)
            {
                amount = (amount * (100 - attribute.primaryResistance) * 0.01f);
            }
            else if (damageType == DamageType.Water)
            {
                amount = (amount * (100 - attribute.waterResistance) * 0.01f);
            }
            else if (damageType == DamageType.Fire)
            {
                amount = (amount * (100 - attribute.fireResistance) * 0.01f);
            }
            else if (damageType == DamageType.Air)
            {
                amount = (amount * (100 - attribute.airResistance) * 0.01f);
            }
            else if (damageType == DamageType.Thunder)
            {
                amount = (amount * (100 - attribute.thunderResistance) * 0.01f);
            }
        }
        /// <summary>
        /// 最终伤害值或治疗值做一定的浮动，类似D&D里的骰子
        /// </summary>
        /// <param name="amount"></param>
        private void SettleAmountRandomAdjust(ref float amount)
        {
            // Random.Range with float bounds includes both ends, so the factor lies between 0.925
            // and 1.075, up to 7.5% either way.
            float randomRate = UnityEngine.Random.Range(-0.075f, 0.075f);
            amount = amount * (randomRate + 1f);
        }
        #endregion
        #region 战斗场株信息内容显示
        /// <summary>
        /// 根据逻辑坐标返回场景坐标
        /// </summary>
        /// <param name="rolePos"></param>
        /// <returns></returns>
        public Vector3 GetScenePosByRolePos(Vector2Int rolePos)
        {
            // Returns the grid's position relative to rootGrid, not a world position.
            return gridDict[rolePos].localPosition;
        }

        public void InitScene()
        {
            // Needs the collections from InitData. The camera pose is captured here, so the camera
            // must already be in its default place when Init runs.
            ResetMapPos();
            InitGrid();
            battleSceneView.InitViewLogic();
            battleScene.gameObject.SetActive(false);
            battleSceneView.gameObject.SetActive(false);
            defaultCameraPos = Camera.main.transform.position;
            defaultCameraEulerAngles = Camera.main.transform.eulerAngles;
        }
        public void InitGrid()
        {
            // Grids are 3.5 apart and leftTopStart is (-8.75, 0, -10.5). Rows k 0–2 shift back by
            // 2 and rows 3–5 forward by 2, which splits the field into two halves. Row k=2 sits at
            // z −5.5 and row k=3 at z 2, a gap of 7.5 instead of 3.5.
            float gridGap = 3.5f;
            float offsetLocal = 2;
            Vector3 leftTopStart = new Vector3(-5 * gridGap * 0.5f, 0, -6 * gridGap * 0.5f);
            for (int j = 0; j < 5; j++)     // xAxis
            {
                for (int k = 0; k < 6; k++)     // zAxis
                {
                    Vector3 adjustPos = new Vector3(j * gridGap, 0, k * gridGap) + leftTopStart;
                    if (k < 3)
                    {
                        adjustPos.z = adjustPos.z - offsetLocal;
                    }
                    else
                    {
                        adjustPos.z = adjustPos.z + offsetLocal;
                    }
                    // Logic positions are one-based: x = j+1 (1–5) and y = k+1 (1–6), matching
                    // ResetMapPos.
                    Vector2Int logicPos = new Vector2Int(j + 1, k + 1);
                    // Each clone is activated individually because the template tempGrid is hidden
                    // once all 30 are made.
                    gridDict[logicPos] = Instantiate(tempGrid, rootGrid);
                    gridDict[logicPos].gameObject.SetActive(true);
                    gridDict[logicPos].localPosition = adjustPos;
                    gridStateDict[logicPos] = GridStateEnum.Default;
                    Entity gridEntity = gridDict[logicPos].GetComponent<Entity>();
                    ((FloorGridComponent)gridEntity.GetIComponent(ComponentEnum.FloorGridComponent)).InitFloorGrid(logicPos, gridEntity);
                }
            }
            tempGrid.gameObject.SetActive(false);
        }

        private void UpdateGridColor()
        {
            foreach (var logicPos in gridDict.Keys)
            {
                // Finds the sprGrid child of all 30 grids on every call.
                gridDict[logicPos].Find("sprGrid").GetComponent<SpriteRenderer>().color = gridColorDict[gridStateDict[logicPos]];
            }
        }

        /// <summary>
        /// Resets every grid to Default and marks only the acting character's cell as Active. Used
        /// at round start and when a skill preview ends.
        /// </summary>
        private void UpdateActiveCharacterGrid()
        {
            foreach (var logicPos in gridDict.Keys)
            {
                gridStateDict[logicPos] = GridStateEnum.Default;
            }
            gridStateDict[characterInAction.GetSelfLogicPos()] = GridStateEnum.Active;
        }

        public void ResetCameraPos()
        {
            Camera.main.transform.position = defaultCameraPos;
            Camera.main.transform.eulerAngles = defaultCameraEulerAngles;
        }

        public void CameraRotate()
        {
            // Horizontal mouse motion orbits the camera around cameraRotaTarget on the world up
            // axis. Vertical motion tilts it about its own right axis by −mouseY.
            float mouseX = cameraRoundSpeed * Input.GetAxis("Mouse X") * Time.deltaTime;
            float mouseY = cameraRoundSpeed * Input.GetAxis("Mouse Y") * Time.deltaTime;
            Camera.main.transform.RotateAround(cameraRotaTarget.transform.position, Vector3.up, mouseX);
            // Below cameraMinAnglesY only negative mouseY is applied, which tilts by a positive
            // angle back toward the range. Above cameraMaxAnglesY only positive mouseY is applied.
            if (Camera.main.transform.localEulerAngles.x < cameraMinAnglesY)
            {
                if (mouseY < 0)
                {
                    Camera.main.transform.RotateAround(cameraRotaTarget.transform.position, Camera.main.transform.right, -mouseY);
                }
            }
            else if (Camera.main.transform.localEulerAngles.x > cameraMaxAnglesY)
            {
                if (mouseY > 0)
                {
                    Camera.main.transform.RotateAround(cameraRotaTarget.transform.position, Camera.main.transform.right, -mouseY);
                }
            }
            else
            {
                Camera.main.transform.RotateAround(cameraRotaTarget.transform.position, Camera.main.transform.right, -mouseY);
            }
        }

        private void Update()
        {
            if (moveCamera)
            {
                CameraRotate();
            }
        }
        #endregion
        #region 战斗场株，技能选择前期
        /// <summary>
        /// 设置准备使用的技能，用于鼠标移动后，指定分割目标
        /// </summary>
        public void SetPreUseSkill(SkillData skillData)
        {
            // Marks every grid the skill can target as CanSelect without resetting the others, so
            // non-target grids keep their Default or Active state from round start. Occupants of
            // target grids get head-board priority for the preview.
            preUseSkillData = skillData;
            preTargetList.Clear();
            foreach (var logicPos in gridDict.Keys)
            {
                if (skillData.IsSkillTarget(characterInAction, logicPos))
                {
                    gridStateDict[logicPos] = GridStateEnum.CanSelect;
                    if (mapCharaterDict[logicPos] != null)
                    {
                        preTargetList.Add(mapCharaterDict[logicPos]);
                    }
                }
            }
            UpdateGridColor();
            battleSceneView.AddPriorityHBList(preTargetList);
        }

        public void EndPreUseSkill()
        {
            // Undoes the preview: grid states return to the round-start layout and head-board
            // priorities are cleared.
            preUseSkillData = null;
            preTargetList.Clear();
            UpdateActiveCharacterGrid();
            UpdateGridColor();
            battleSceneView.ClearPriorityHBList();
        }

        public void SetMouseOverGrid(CharacterComponent mouseOverCharacter)
        {
            if (mouseOverCharacter != null)
            {
                // This local shadows the mouseOverPos field, which the position overload assigns.
                Vector2Int mouseOverPos = mouseOverCharacter.GetSelfLogicPos();
                SetMouseOverGrid(mouseOverPos);
            }
            else
            {
                // No character means no hover, passed as Vector2Int.zero, which is not a grid key.
                SetMouseOverGrid(Vector2Int.zero);
            }
        }

        public void SetMouseOverGrid(Vector2Int pos)
        {
            mouseOverPos = pos;
            battleSceneView.SetMouseOverPos(pos);
            // An AOE area is computed only while a skill is previewed, the hover is on a real
            // grid, and that grid is a valid target. Otherwise the area is cleared.
            if (preUseSkillData != null && pos != Vector2Int.zero && preUseSkillData.IsSkillTarget(characterInAction, pos))
            {
                selectAOEPosList = preUseSkillData.GetAOEPosList(characterInAction, mouseOverPos);
            }
            else
            {
                selectAOEPosList = null;
            }
            UpdateGridState();
            UpdateGridColor();
        }

        public void UpdateGridState()
        {
            // Without a previewed skill the grid states are left as they are.
            if (preUseSkillData == null)
            {
                return;
            }
            SkillBase skill = preUseSkillData.GetSkill();
            foreach (var gridPos in gridDict.Keys)
            {
                if (skill.targetType == SkillBase.TargetTypeEnum.MultiEnemy || skill.targetType == SkillBase.TargetTypeEnum.MultiPartner)
                {
                    // Under AOE, a selectable grid in the hover area becomes Select and stays so
                    // while it is in the area; grids outside it go back to CanSelect.
                    if (selectAOEPosList != null && selectAOEPosList.Contains(gridPos) && gridStateDict[gridPos] == GridStateEnum.CanSelect)
                    {
                        gridStateDict[gridPos] = GridStateEnum.Select;
                    }
                    else if (selectAOEPosList != null && selectAOEPosList.Contains(gridPos) && gridStateDict[gridPos] == GridStateEnum.Select)
                    {
                        continue;
                    }
                    else if (gridStateDict[gridPos] == GridStateEnum.Select)
                    {
                        gridStateDict[gridPos] = GridStateEnum.CanSelect;
                    }
                }
                else
                {
                    // Single-target skills highlight only the hovered grid, and only if it was
                    // CanSelect. Moving away turns a Select grid back to CanSelect.
                    if (mouseOverPos == gridPos && gridStateDict[gridPos] == GridStateEnum.CanSelect)
                    {
                        gridStateDict[gridPos] = GridStateEnum.Select;
                    }
                    else if (mouseOverPos != gridPos && gridStateDict[gridPos] == GridStateEnum.Select)
                    {
                        gridStateDict[gridPos] = GridStateEnum.CanSelect;
                    }
                }
            }
        }

        #endregion
        #region 技能选择时focus到哪个格子上

        public void SkillSelectTarget(Vector2Int targetPos)
        {
            // Needs a previewed skill. A click on a grid the skill cannot target does nothing, and
            // the skill board is not closed.
            SkillBase skillBase = SkillBase.skillDict[preUseSkillData.skillKey];
            if (skillBase.IsSkillTarget(preUseSkillData, characterInAction, targetPos))
            {
                ReleaseSkill(targetPos, preUseSkillData, characterInAction);
            }
        }
        #endregion
        #region 左侧角色详细信息面板
        public void OnClickCharacter(CharacterComponent character)
        {
            // A second click on the already selected character opens the detail panel and shrinks
            // the battle view. Any other click, including null, changes the selection and its
            // arrow, and shows the tip only for a real character.
            if (character == selectCharacter && character != null)
            {
                characterInfomationView.gameObject.SetActive(true);
                characterInfomationView.SetCharacter(character);
                ScaleHideBattleView();
            }
            else
            {
                selectCharacter = character;
                UpdateCharacterArrow();
                if (character != null)
                {
                    battleSceneView.ShowCharacterTip(character);
                }
            }
        }
        /// <summary>
        /// 战斗总界面缩小
        /// </summary>
        private void ScaleHideBattleView()
        {
            // Scaling to zero hides the view while leaving it active.
            battleSceneView.transform.localScale = Vector3.zero;
        }
        /// <summary>
        /// 战斗总界面恢复
        /// </summary>
        private void ScaleDisplayBattleView()
        {
            battleSceneView.transform.localScale = Vector3.one;
            // Blood line positions are refreshed once the view is back at full scale.
            battleSceneView.UpdateAllBloodLinePos();
        }
        #endregion
        #region 选择展示角色信息的背景动效
        /// <summary>
        /// 角色3D场景内更新选中框动效
        /// </summary>
        private void UpdateCharacterArrow()
        {
            foreach (var character in characterList)
            {
                // Each character's select child is its selection arrow. The selected one spins
                // about y by 90 degrees per second in an endless incremental loop, and the rest
                // are hidden. DOKill first stops any running tween so loops do not stack.
                Transform arrow = character.GetEntity().transform.Find("select");
                if (character == selectCharacter)
                {
                    arrow.DOKill();
                    arrow.gameObject.SetActive(true);
                    arrow.transform.eulerAngles = new Vector3(90, 0, 0);
                    arrow.DOLocalRotate(new Vector3(90, 90, 0), 1f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
                }
                else
                {
                    arrow.DOKill();
                    arrow.gameObject.SetActive(false);
                }
            }
        }
        #endregion
        #region 保护方描述
        /// <summary>
        /// 添加保护描述链。互相保护时，使用类似DD.DAY的算法
        /// </summary>
        /// <param name="guard"></param>
        /// <param name="beProtecter"></param>
        /// <param name="transRate"></param>
        /// <param name="damageReduceRate"></param>
        public void AddProtectLink(CharacterComponent guard, CharacterComponent beProtecter, float transRate, float damageReduceRate)
        {
            // Blocks are created as needed for both sides and shared, so links chain. If B guards
            // A and C guards B, damage to A can pass to B and on to C.
            if (!protectLinks.ContainsKey(guard))
            {
                protectLinks[guard] = new ProtectBlock(guard);
            }
            if (!protectLinks.ContainsKey(beProtecter))
            {
                protectLinks[beProtecter] = new ProtectBlock(beProtecter);
            }
            // Adding the same pair twice stores the guard twice in the protected block's lists.
            protectLinks[beProtecter].AddGuard(protectLinks[guard], transRate, damageReduceRate);
        }

        public void DeltProtectLink(CharacterComponent guard, CharacterComponent beProtecter)
        {
            // A missing block means no link exists. Otherwise DeltGuard removes every entry for
            // that guard.
            if (!protectLinks.ContainsKey(guard))
            {
                return;
            }
            if (!protectLinks.ContainsKey(beProtecter))
            {
                return;
            }
            protectLinks[beProtecter].DeltGuard(protectLinks[guard]);
        }

        public void UpdateActiveGuardList(List<CharacterComponent> targets)
        {
            // For every target that has a block, collects each guard and the guards behind them,
            // without duplicates. A target itself is listed only when it guards someone. Guards
            // that are not among the targets go to guardOutOfTargetList.
            activeGuardList.Clear();
            foreach (var target in targets)
            {
                if (protectLinks.ContainsKey(target))
                {
                    foreach (var guardBlock in protectLinks[target].GuardBlocks)
                    {
                        guardBlock.GetTotalGuardList(activeGuardList);
                    }
                }
            }
            guardOutOfTargetList.Clear();
            foreach (var guard in activeGuardList)
            {
                if (!targets.Contains(guard))
                {
                    guardOutOfTargetList.Add(guard);
                }
            }
        }

        public void GuardsMoveToBeProtected(CharacterComponent protectee)
        {
            if (!protectLinks.ContainsKey(protectee))
            {
                return;
            }
            // The walk starts from the protectee's own block, so the list begins with the
            // protectee itself, followed by its guards and theirs.
            List<CharacterComponent> guardsList = new List<CharacterComponent>();
            protectLinks[protectee].GetTotalGuardList(guardsList);
            Vector3 deltPos = Vector3.zero;
            foreach (var guard in guardsList)
            {
                guard.Protectee = protectee;
                // Each listed character gets a z offset one unit further than the one before,
                // (0,0,1), then (0,0,2) and so on, and then plays the MoveToProtectee action.
                deltPos = deltPos + (new Vector3(0, 0, 1));
                guard.DeltProtectPos = deltPos;
                ((ActionStateComponent)guard.GetEntity().GetIComponent(ComponentEnum.ActionStateComponent)).AddActionKey("MoveToProtectee");
            }
        }
        #endregion
        #region 战斗场株播画及其他小功能接口
        /// <summary>
        /// 血条移动事件注册
        /// </summary>
        /// <param name="character"></param>
        public void StartBloodLineMove(CharacterComponent character)
        {
            // Registers the character for per-frame blood line position updates while it moves;
            // EndBloodLineMove unregisters it.
            battleSceneView.AddBloodLinePosUpdate(character);
        }

        public void EndBloodLineMove(CharacterComponent character)
        {
            battleSceneView.RemoveBloodLinePosUpdate(character);
        }
        /// <summary>
        /// 血条移动事件注册
        /// </summary>
        /// <param name="character"></param>
        public void DelayEndBloodLineMove(CharacterComponent character, float second)
        {
            // Unregisters after the given number of seconds through a coroutine on this component,
            // so the call is lost if this object is deactivated first.
            StartCoroutine(DelayEndBloodLineMoveIEnum(character, second));
        }

        private IEnumerator DelayEndBloodLineMoveIEnum(CharacterComponent character, float second)
        {
            yield return new WaitForSeconds(second);
            EndBloodLineMove(character);
        }
        /// <summary>
        /// 显示技能释放动作文字
        /// </summary>
        /// <param name="word"></param>
        public void ShowActingWord(string word)
        {
            battleSceneView.ShowActingWord(word);
        }
        /// <summary>
        /// 隐藏技能施放文字
        /// </summary>
        public void HideActingWord()
        {
            battleSceneView.HideActingWord();
        }
        /// <summary>
        /// 更新角色 BUFF信息
        /// </summary>
        /// <param name="character"></param>
        public void UpdateBuff(CharacterComponent character)
        {
            battleSceneView.UpdateBuff(character);
        }
        /// <summary>
        /// 清空血条渲染方面的性能检测
        /// </summary>
        public void ClearPriorityHeadBoard()
        {
            battleSceneView.ClearPriorityHBList();
        }
        public void ClearPriorityHeadBoardLater(float delayTime)
        {
            // Invoke looks the method up by name, so ClearPriorityHeadBoard must keep that name.
            Invoke("ClearPriorityHeadBoard", delayTime);
        }

        public void AddPriorityHBList(CharacterComponent character)
        {
            battleSceneView.AddPriorityHBList(character);
        }
        #endregion

        #region 剧动技能判断

        public SkillData GetAutoReleaseSkill(CharacterComponent character)
        {
            // Requires an auto table for the character's rootTeamMember and a priority for each
            // skill in it; the dictionary indexers throw otherwise. The passes run in order:
            // Mandatory and releasable, Positive with a suitable target, Positive and releasable,
            // Passive and releasable. The first hit in table order wins, and null means nothing
            // fits.
            List<SkillData> skillDataTable = adventurersAutoSkillTables[character.rootTeamMember];
            foreach (var skillData in skillDataTable)
            {
                if (skillPriorityDict[skillData] == SkillPriorityEnum.Mandatory)
                {
                    if (skillData.IsReleasableThisRound(character))
                    {
                        return skillData;
                    }
                }
            }
            foreach (var skillData in skillDataTable)
            {
                if (skillPriorityDict[skillData] == SkillPriorityEnum.Positive)
                {
                    if (skillData.HasSuitableTarget(character))
                    {
                        return skillData;
                    }
                }
            }
            foreach (var skillData in skillDataTable)
            {
                if (skillPriorityDict[skillData] == SkillPriorityEnum.Positive)
                {
                    if (skillData.IsReleasableThisRound(character))
                    {
                        return skillData;
                    }
                }
            }
            foreach (var skillData in skillDataTable)
            {
                if (skillPriorityDict[skillData] == SkillPriorityEnum.Passive)
                {
                    if (skillData.IsReleasableThisRound(character))
                    {
                        return skillData;
                    }
                }
            }
            return null;
        }


        public SkillData GetAutoReleaseSkill(CharacterComponent character, CharacterComponent defaultTarget)
        {
            // Runs the same four passes, but each pass also requires the default target's position
            // to be valid for the skill. The first Positive pass asks IsSuitableTarget for that
            // character instead.
            Vector2Int defaultPos = defaultTarget.GetSelfLogicPos();
            List<SkillData> skillDataTable = adventurersAutoSkillTables[character.rootTeamMember];
            foreach (var skillData in skillDataTable)
            {
                if (skillPriorityDict[skillData] == SkillPriorityEnum.Mandatory)
                {
                    if (skillData.IsReleasableThisRound(character))
                    {
                        if (skillData.IsSkillTarget(character, defaultPos))
                        {
                            return skillData;
                        }
                    }
                }
            }
            foreach (var skillData in skillDataTable)
            {
                if (skillPriorityDict[skillData] == SkillPriorityEnum.Positive)
                {
                    if (skillData.IsSuitableTarget(character, defaultTarget))
                    {
                        return skillData;
                    }
                }
            }
            foreach (var skillData in skillDataTable)
            {
                if (skillPriorityDict[skillData] == SkillPriorityEnum.Positive)
                {
                    if (skillData.IsReleasableThisRound(character))
                    {
                        if (skillData.IsSkillTarget(character, defaultPos))
                        {
                            return skillData;
                        }
                    }
                }
            }
            foreach (var skillData in skillDataTable)       // DEBUF BUFF
            {
                if (skillPriorityDict[skillData] == SkillPriorityEnum.Passive)
                {
                    if (skillData.IsReleasableThisRound(character))
                    {
                        if (skillData.IsSkillTarget(character, defaultPos))
                        {
                            return skillData;
                        }
                    }
                }
            }
            return null;
        }


        public bool AddAutoSkill(Adventurer adventurer, SkillData skill)
        {
            // Requires an existing table for the adventurer. A new skill starts at Positive. A
            // skill already in the table is left as it is, priority included, and false is
            // returned.
            if (!adventurersAutoSkillTables[adventurer].Contains(skill))
            {
                adventurersAutoSkillTables[adventurer].Add(skill);
                skillPriorityDict[skill] = SkillPriorityEnum.Positive;
                return true;
            }
            return false;
        }

        public void RemoveAutoSkill(Adventurer adventurer, SkillData skillData)
        {
            // Also removes the priority, which is keyed by SkillData, so one SkillData shared by
            // two adventurers' tables loses its priority for both.
            adventurersAutoSkillTables[adventurer].Remove(skillData);
            skillPriorityDict.Remove(skillData);
        }

        public void ChangePriority(SkillData skill, SkillPriorityEnum priority)
        {
            // Sets or adds a priority without checking that the skill is in any table.
            skillPriorityDict[skill] = priority;
        }

        public void SwitchSkillAutoRelease()
        {
            // Handles a toggle in the middle of a turn, when a group 0 actor has not released a
            // skill yet. Turning auto-release off opens the skill board. Turning it on releases at
            // once, chosen without regard to selectCharacter.
            if (autoReleaseSkill)
            {
                autoReleaseSkill = false;
                if (inBattle && !hasReleaseSkillThisRound && characterInAction.group == 0)                   // 如果正准备释放技能，但收到关闭释放技能的信号
                {
                    battleSceneView.UpdateCharacterSkillBoard(characterInAction);
                    battleSceneView.OpenSkillBoard();
                }
            }
            else
            {
                autoReleaseSkill = true;
                if (inBattle && !hasReleaseSkillThisRound && characterInAction.group == 0)                   // 如果正准备释放技能，但收到开启释放技能的信号
                {
                    SkillData autoSkill = GetAutoReleaseSkill(characterInAction);
                    if (autoSkill == null)
                    {
                        autoSkill = new SkillData() { skillKey = SkillEnum.Skill01_NormalAttack };
                    }
                    Vector2Int defaultSelectPos = autoSkill.GetSkill().AISelectTarget(autoSkill, characterInAction);
                    ReleaseSkill(defaultSelectPos, autoSkill, characterInAction);
                }
            }
            if (inBattle)
            {
                // Refreshes the auto-skill toggle display only during a battle.
                battleSceneView.UpdateAutoSkillView();
            }
        }
        #endregion
        /// <summary>
        /// Protect data for one character: its guards' blocks, each with a transfer rate and a
        /// damage-reduce rate. The raw transfer rates are kept so that UpdateData can rebuild the
        /// effective ones after any change.
        /// </summary>
        public class ProtectBlock
        {
            public List<ProtectBlock> GuardBlocks
            {
                get
                {
                    return guards;
                }
            }
            private CharacterComponent character;
            private List<ProtectBlock> guards;
            private List<float> damageReduceRate;
            /// <summary>
            /// Effective transfer rates, index-matched to guards and rebuilt by UpdateData.
            /// </summary>
            private List<float> damageTransRate;
            /// <summary>
            /// Raw transfer rates as given to AddGuard, index-matched to guards.
            /// </summary>
            private List<float> damageOriTransRate;
            /// <summary>
            /// Share of incoming damage this character keeps: 1 minus the sum of the reduce rates,
            /// floored at 0.
            /// </summary>
            private float finalAcceptRate;
            private bool passing;       // true while this block hands damage on to its guards

            public ProtectBlock(CharacterComponent character)
            {
                this.character = character;
                guards = new List<ProtectBlock>();
                damageTransRate = new List<float>();
                damageOriTransRate = new List<float>();
                damageReduceRate = new List<float>();
                finalAcceptRate = 1;
            }

            /// <summary>
            /// Recurses through guard blocks. A block reached again while it is still handing damage
            /// on (two characters guarding each other) keeps its share and passes nothing further.
            /// </summary>
            public void AddDamage(Dictionary<CharacterComponent, float> damageDict, float damage)
            {
                //................ 递归循环 ....................
                if (!damageDict.ContainsKey(character))
                {
                    damageDict[character] = 0;
                }
                // Example: B guards A and A guards B, each with transfer 0.5 and reduce 0.5, so
                // both keep 0.5. For 100 damage to A, A keeps 50 and passes 50 to B. B keeps 25
                // and passes 25 back, and A, still passing, keeps 12.5 and stops. Totals: A 62.5,
                // B 25.
                damageDict[character] += damage * finalAcceptRate;
                if (passing)
                {
                    return;
                }
                passing = true;
                // Each guard's amount is based on the damage this block received, not on the part
                // it kept.
                for (int i = 0; i < guards.Count; i++)
                {
                    guards[i].AddDamage(damageDict, damage * damageTransRate[i]);
                }
                passing = false;
            }

            public void DeltGuard(ProtectBlock guard)
            {
                // Walks backwards so that RemoveAt keeps the later indexes valid. The raw lists
                // are trimmed together with guards, and UpdateData rebuilds the effective rates.
                for (int i = guards.Count - 1; i >= 0; i--)
                {
                    if (guards[i] == guard)
                    {
                        guards.RemoveAt(i);
                        damageOriTransRate.RemoveAt(i);
                        damageReduceRate.RemoveAt(i);
                    }
                }
                UpdateData();
            }

            public void AddGuard(ProtectBlock guard, float transRate, float damageReduceRate)
            {
                guards.Add(guard);
                damageOriTransRate.Add(transRate);
                this.damageReduceRate.Add(damageReduceRate);
                UpdateData();
            }

            public void UpdateData()
            {
                float total = 0;
                for (int i = 0; i < damageOriTransRate.Count; i++)
                {
                    total += damageOriTransRate[i];
                }
                damageTransRate.Clear();
                // Transfer rates are scaled down only when they add up to more than 1. Example:
                // raw 0.6 and 0.8 total 1.4 and become about 0.43 and 0.57, while raw 0.3 and 0.4
                // stay as they are.
                if (total > 1)
                {
                    for (int i = 0; i < damageOriTransRate.Count; i++)
                    {
                        damageTransRate.Add(damageOriTransRate[i] / total);
                    }
                }
                else
                {
                    for (int i = 0; i < damageOriTransRate.Count; i++)
                    {
                        damageTransRate.Add(damageOriTransRate[i]);
                    }
                }
                // Example: reduce rates 0.3 and 0.5 leave 0.2; rates that add up to more than 1
                // leave 0.
                finalAcceptRate = 1;
                for (int i = 0; i < damageReduceRate.Count; i++)
                {
                    finalAcceptRate = finalAcceptRate - damageReduceRate[i];
                }
                if (finalAcceptRate < 0)
                {
                    finalAcceptRate = 0;
                }
            }

            public void GetTotalGuardList(List<CharacterComponent> guardList)
            {
                // A character already listed is not walked again, so chains that share it, or guard
                // each other, are listed once.
                if (guardList.Contains(character))
                {
                    return;
                }
                guardList.Add(character);
                foreach (var guard in guards)
                {
                    guard.GetTotalGuardList(guardList);
                }
            }
        }

        /// <summary>
        /// 逻辑数据
        /// </summary>
        public class BattleData
        {
            /// <summary>
            /// These are the same list and dictionary instances that BattleSystem uses, so readers
            /// see every addition, removal and death at once. The parameterless constructor leaves
            /// them null.
            /// </summary>
            public List<CharacterComponent> characterList;
            public Dictionary<Vector2Int, CharacterComponent> mapCharaterDict;
            public List<CharacterComponent> groupA;
            public List<CharacterComponent> groupB;

            public BattleData(List<CharacterComponent> characterList, Dictionary<Vector2Int, CharacterComponent> mapCharaterDict, List<CharacterComponent> groupA, List<CharacterComponent> groupB)
            {
                this.characterList = characterList;
                this.mapCharaterDict = mapCharaterDict;
                this.groupA = groupA;
                this.groupB = groupB;
            }

            public BattleData() { }

            public List<CharacterComponent> GetEnemyGroup(CharacterComponent character)
            {
                // Group 0 is opposed by groupB. Any other group value counts as groupB's side, so
                // its enemies are groupA.
                if (character.group == 0)
                {
                    return groupB;
                }
                else
                {
                    return groupA;
                }
            }

            public List<CharacterComponent> GetPartnerGroup(CharacterComponent character)
            {
                if (character.group == 0)
                {
                    return groupA;
                }
                else
                {
                    return groupB;
                }
            }
        }
    }
}

/*
 * Runs the AI for entities that have an AIComponent. At Init it loads every ConfigAIStateTable
 * under Resources and keeps each table's states and fixed random groups by table key. RunTable
 * walks a table in order and pushes at most one state onto the entity's stack, chosen directly or
 * by weighted draw within a group. ElementRun fills an empty stack from the default table, then
 * executes the top state and lets it check its exit.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Alchemy
{
    /// <summary>
    /// ai系统
    /// </summary>
    public class AISystem : BaseSystem
    {
        /// <summary>
        /// 随机组
        /// </summary>
        public class RandomGroup
        {
            /// <summary>
            /// Maps a state's position in its table to its weight; weightMax is the running sum of
            /// the weights added.
            /// </summary>
            Dictionary<int, int> indexWeightDict;
            public int weightMax;
            public RandomGroup()
            {
                indexWeightDict = new Dictionary<int, int>();
            }
            public void Add(int index, int weight)
            {
                indexWeightDict[index] = weight;
                weightMax += weight;
            }
            public int GetRandomIndex()
            {
                // The draw passes the index-weight map and the summed weight to
                // RandomSys.GetRandomResult.
                return RandomSys.GetRandomResult<int>(indexWeightDict, weightMax);
            }
            public Dictionary<int, int> GetIndexWeightDict()
            {
                return indexWeightDict;
            }
        }

        public static AISystem Instance;

        private Dictionary<string, List<AIState>> stateTableDict;

        // tabelKey->[指定随机组组号->随机组]
        private Dictionary<string, Dictionary<int,RandomGroup>> randomGroupDict;

        public override void Init()
        {
            Instance = this;
            necessaryComponent = new string[] { "AIComponent" };
            base.Init();
            InitData();
            LoadConfig();
        }

        void InitData()
        {
            stateTableDict = new Dictionary<string, List<AIState>>();
            randomGroupDict = new Dictionary<string, Dictionary<int, RandomGroup>>();
        }

        public Dictionary<string, List<AIState>> StateTableDict => stateTableDict;

        public Dictionary<string, Dictionary<int, RandomGroup>> RandomGroupDict => randomGroupDict;

        void LoadConfig()
        {
            Object[] aiStateTables = Resources.LoadAll<ConfigAIStateTable>("Config/AITable");
            foreach (ConfigAIStateTable aiStateTable in aiStateTables)
            {
                InitConfig(aiStateTable);
            }
        }

        void InitConfig(ConfigAIStateTable config)
        {
            // Tables sharing a key replace each other, and the later one loaded wins.
            stateTableDict[config.key] = config.InitTable();
            randomGroupDict[config.key] = config.GetFixRandomGroup();
        }

        public void RunTable(string key, AIComponent aiComponent, Entity entityGB)
        {
            List<AIState> asTable = stateTableDict[key];
            // Holds group numbers found to have no enterable member, so later states of the same
            // group are skipped.
            List<int> over = new List<int>();
            for (int i = 0; i < asTable.Count; i++)
            {
                AIState state = asTable[i];
                if (!over.Contains(state.RandomGroupIndex))
                {
                    if (state.RandomGroupIndex > 0)
                    {
                        if (state.CheckStateEnterInGroup)
                        {
                            // Builds a temporary group from only the members whose enter condition
                            // passes, each keeping its configured weight. Example: members 2 and 5
                            // have weights 3 and 1, and only 5 passes, so 5 is drawn every time.
                            int[] stateIndexKeys = randomGroupDict[key][state.RandomGroupIndex].GetIndexWeightDict().Keys.ToArray();
                            RandomGroup rg = new RandomGroup();
                            foreach (int stateIndex in stateIndexKeys)
                            {
                                if (asTable[stateIndex].CheckCanEnter(aiComponent, entityGB))
                                {
                                    rg.Add(stateIndex, asTable[stateIndex].RandomWeight);
                                }
                            }
                            if (rg.GetIndexWeightDict().Count > 0)
                            {
                                AIState randomState = asTable[rg.GetRandomIndex()];
                                aiComponent.AddState(randomState, entityGB);
                                break;
                            }
                            else
                            {
                                over.Add(state.RandomGroupIndex);
                            }
                        }
                        else
                        {
                            // Only this state's own condition is tested here. If it passes, any
                            // member of the full fixed group can be drawn, even one whose own
                            // condition would fail. If it fails, the group's next member is tried
                            // the same way.
                            if (state.CheckCanEnter(aiComponent, entityGB))
                            {
                                RandomGroup rg = randomGroupDict[key][state.RandomGroupIndex];
                                AIState randomState = asTable[rg.GetRandomIndex()];
                                aiComponent.AddState(randomState, entityGB);
                                break;
                            }
                        }
                    }
                    else if (state.CheckCanEnter(aiComponent, entityGB))
                    {
                        // Ungrouped states (group 0 or less) enter directly, and the first in
                        // table order whose condition passes wins. If no state enters, the stack
                        // is left unchanged.
                        aiComponent.AddState(state, entityGB);
                        break;
                    }
                }
            }
        }

        protected override void ElementRun(Entity entityGB)
        {
            AIComponent aiCom = (AIComponent)entityGB.GetIComponent("AIComponent");
            if (aiCom.stateTree.Count == 0)
            {
                RunTable(aiCom.defaultTableKey, aiCom, entityGB);
            }
            // Peek throws InvalidOperationException if the stack is still empty after RunTable.
            aiCom.stateTree.Peek().ExcuteAction(aiCom, entityGB);
            // Peek is called again because the action may have pushed a child state, as
            // EnterNextTable does; in that case the child's exit is the one tested.
            aiCom.stateTree.Peek().AfterExcute(aiCom, entityGB);
        }

        /// <summary>
        /// 召唤执行角色ai
        /// </summary>
        /// <param name="entityGB"></param>
        public void CharacterAIRun(Entity entityGB)
        {
            ElementRun(entityGB);
        }

        /// <summary>
        /// 召唤执行角色ai
        /// </summary>
        /// <param name="characterCom"></param>
        public void CharacterAIRun(CharacterComponent characterCom)
        {
            ElementRun(characterCom.GetEntity());
        }
    }
}

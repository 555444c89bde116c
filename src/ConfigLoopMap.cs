/*
 * Loop map asset describing alchemy loops, their positions, result item, input limits and unlock
 * condition. When Unity enables the asset, Update walks every loop's effect grades and calls
 * AfterLoad on the skill data or effect data that matches each grade's type, leaving other grade
 * types untouched.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy
{
    [CreateAssetMenu(menuName = "Config/LoopMap")]
    public class ConfigLoopMap : ScriptableObject
    {
        /// <summary>
        /// Values are explicit and 1 is unused; Unity serializes enums by number, so renumbering
        /// would change what saved assets mean.
        /// </summary>
        public enum LoopMapTypeEnum
        {
            Equip = 0,
            Supply = 2,
            HalfProduct = 3,//合成机制半成品，最终只能合成消耗品装备等

        }

        public int loopMapID;
        public string loopMapName;
        public LoopMapTypeEnum loopMapType;
        [TextArea]
        public string description;
        public AlchemyLoop[] alchemyLoops;
        public List<Vector2> loopPos;
        public int resultItemTempID;
        public int resultItemCount;
        public LoopInputLimit[] baseMaterial;
        public LoopInputLimit improveLimit;
        public GameProgressCondition mapUnlockCondition;
        private void OnEnable()
        {
            this.Update();
        }

        public void Update()
        {
            // A null alchemyLoops array leaves nothing to update.
            if (alchemyLoops != null)
            {
                foreach (var alchemyLoop in alchemyLoops)
                {
                    foreach (var item in alchemyLoop.effectGrades)
                    {

                        if (item.gradeType == EffectGradeEnum.SkillData)
                        {
                            item.skillData.AfterLoad();
                        }
                        else if (item.gradeType == EffectGradeEnum.EffectData)
                        {
                            item.effectData.AfterLoad();
                        }

                    }
                }
            }

        }

 
    }
}

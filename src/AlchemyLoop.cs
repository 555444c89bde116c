/*
 * One alchemy loop: the element it collects, the connected loops that unlock it, and the effect
 * grades it can reach. InputUpdate turns the items fed into the loop into an effect grade level,
 * and UnlockUpdate uses a connected loop's count to decide whether this loop opens. Fields marked
 * NonSerialized hold run state, and Clone leaves them at the constructor's defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Alchemy
{
    [System.Serializable]
    public class AlchemyLoop : ICloneable
    {
        public int loopIndex;
        public List<int> connectLoop;   // 连接的环，当连接的环同属性且超过一定数目时该环解锁
        public int unlockCount;     // 连接的环同属性收蛋数超过该值后解锁该环
        public Item.ElementEnum unlockElement;  // 监测连接的环的属性数
        public Item.ElementEnum loopElement;    // 该环属性

        public LoopInputLimit inputLimit;
        public List<EffectGrade> effectGrades;
        public string icon;

        #region 非数据存储字段
        [System.NonSerialized]
        public List<Item> inputItemList;
        [System.NonSerialized]
        public int inputElementCount;
        [System.NonSerialized]
        public int effectGradeLevel=-1;
        [System.NonSerialized]
        public bool unlock;
        [System.NonSerialized]
        public bool resultLoop;
        [System.NonSerialized]
        public int lockEffectGradeLevel=-1;// 环效果强度锁定器。正常情况下的效果强度取决于input的元素，设为-1时这个0级的效果也不会触发，该值为0时第0级效果触发，以此类推。
        #endregion

        public AlchemyLoop()
        {
            inputItemList = new List<Item>();

            resultLoop = false;
        }

        public object Clone()
        {
            // Only configured fields are copied; connectLoop and effectGrades become new lists,
            // with each grade cloned.
            AlchemyLoop clone = new AlchemyLoop();
            clone.loopIndex = loopIndex;
            clone.connectLoop = new List<int>(connectLoop);
            clone.unlockCount = unlockCount;
            clone.unlockElement = unlockElement;
            clone.inputLimit = inputLimit;
            clone.loopElement = loopElement;
            clone.effectGrades = new List<EffectGrade>();
            clone.icon = icon;
            foreach (EffectGrade eg in effectGrades)
            {
                clone.effectGrades.Add(eg.Clone());
            }
            return clone;
        }

        public AlchemyLoop Clone<AlchemyLoop>()
        {
            return (AlchemyLoop)this.Clone();
        }

        /// <summary>
        /// 每次收蛋更新强度
        /// </summary>
        public void InputUpdate()
        {
            // Only items whose element list contains this loop's element are counted, each adding
            // its elementCount.
            inputElementCount = 0;
            foreach (Item item in inputItemList)
            {
                if (item.element.Contains(loopElement))
                {
                    inputElementCount += item.elementCount;
                }
            }
            // 计算当前收蛋强度
            int tempInputElementCount = inputElementCount;
            // Grades up to lockEffectGradeLevel are granted at no cost, and each higher grade is
            // bought in order from the remaining count. Example: with lock -1, requirements 2, 3
            // and 5, and a count of 6, grade 0 leaves 4, grade 1 leaves 1, and grade 2 fails, so
            // the level is 1. A failed grade zeroes the remainder, so later grades fail unless
            // they need 0 or less.
            effectGradeLevel = lockEffectGradeLevel;
            for (int i=lockEffectGradeLevel+1;i<effectGrades.Count;i++)
            {
                if(tempInputElementCount >= effectGrades[i].requireElementCount)
                {
                    effectGradeLevel++;
                    tempInputElementCount -= effectGrades[i].requireElementCount;
                }
                else
                {
                    tempInputElementCount = 0;
                }
            }
        }

        /// <summary>
        /// 收蛋后更新解锁
        /// </summary>
        public void UnlockUpdate()
        {
            // A loop that needs 0 is always unlocked; any other loop is locked here.
            if(unlockCount==0)
            {
                unlock = true;
                return;
            }
            unlock = false;
        }

        /// <summary>
        /// 收蛋后更新解锁
        /// </summary>
        public void UnlockUpdate(AlchemyLoop modifiedAlchemyLoop)
        {
            if (unlockCount == 0)
            {
                unlock = true;
                return;
            }
            // A loop not connected to the modified one keeps its current unlock state. The count
            // adds back the requirements of locked grades, which InputUpdate never subtracted.
            // Example: a count of 3, lock 1 and requirements 2 and 3 give 8.
            if (connectLoop.Contains(modifiedAlchemyLoop.loopIndex))
            {
                int count = modifiedAlchemyLoop.inputElementCount;
                for(int i=0;i<= modifiedAlchemyLoop.lockEffectGradeLevel; i++)
                {
                    count += modifiedAlchemyLoop.effectGrades[i].requireElementCount;
                }
                unlock = count >= unlockCount;
            }
        }
    }
}

/*
 * Holds one attribute as a type paired with a number, along with a static table of display words
 * for each attribute type. It also provides a copy method and an ordering that looks at the type
 * alone.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    /// <summary>
    /// 属性元素
    /// </summary>
    [Serializable]
    public class AttributeElement : IComparable<AttributeElement>
    {
        /// <summary>
        /// Which attribute this element describes; it is the only field that CompareTo looks at.
        /// </summary>
        public AttrEnum type;
        public float num;

        /// <summary>
        /// Display words keyed by attribute type, with ten types listed.
        /// </summary>
        public static Dictionary<AttrEnum, string> AttrWordDict = new Dictionary<AttrEnum, string>()
        {
            { AttrEnum.Health,"生命值"},
            { AttrEnum.Sheild,"护盾值"},
            { AttrEnum.Attack,"攻击力"},
            { AttrEnum.Speed,"速度"},
            { AttrEnum.Heal,"治愈力"},
            { AttrEnum.PrimaryResistance,"物理抗性"},
            { AttrEnum.WaterResistance,"寒冷抗性"},
            { AttrEnum.FireResistance,"火焰抗性"},
            { AttrEnum.AirResistance,"风暴抗性"},
            { AttrEnum.ThunderResistance,"雷电抗性"}
        };

        /// <summary>
        /// Builds a new element with the same type and number, so later edits to the copy leave
        /// this one unchanged.
        /// </summary>
        public AttributeElement Clone()
        {
            return new AttributeElement()
            {
                type = this.type,
                num = this.num
            };
        }

        /// <summary>
        /// Orders by type; two elements of the same type compare as 0.
        /// </summary>
        public int CompareTo(AttributeElement attr)
        {
            // A null argument compares as equal to this element rather than sorting before or
            // after it.
            if (attr == null)
            {
                return 0;
            }
            if (this.type < attr.type)
            {
                return -1;
            }
            else if (this.type > attr.type)
            {
                return 1;
            }
            return 0;
        }
    }
}

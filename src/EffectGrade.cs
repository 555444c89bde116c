using System;
using System.Collections.Generic;

namespace Alchemy
{
    /// <summary>
    /// One grade of an alchemy loop: reached once the loop holds requireElementCount more
    /// elements, it changes the result as gradeType says, reading only the field of that kind.
    /// Fields of a serializable class type start filled, as Unity's serializer keeps them.
    /// </summary>
    [Serializable]
    public class EffectGrade
    {
        public EffectGradeEnum gradeType;
        public int requireElementCount;
        /// <summary>
        /// The new item ID for ResultChannge, the added quality for Quality and the added count
        /// for ResultCount.
        /// </summary>
        public int dataParam;
        /// <summary>
        /// Among ResultChannge grades the highest one wins.
        /// </summary>
        public int priorirty;
        public SkillData skillData = new SkillData();
        public Item.EffectData effectData = new Item.EffectData();
        public Item.ElementEnum element;
        public Item.TagEnum tag;
        public Item.Property property;
        public List<AttributeElement> attributes = new List<AttributeElement>();

        /// <summary>
        /// The running loop works on the copy, so the config asset keeps its values.
        /// </summary>
        public EffectGrade Clone()
        {
            EffectGrade newGrade = new EffectGrade();
            newGrade.gradeType = gradeType;
            newGrade.requireElementCount = requireElementCount;
            newGrade.dataParam = dataParam;
            newGrade.priorirty = priorirty;
            newGrade.skillData = skillData.Clone();
            newGrade.effectData = effectData.Clone();
            newGrade.element = element;
            newGrade.tag = tag;
            newGrade.property = property;
            foreach (var attr in attributes)
            {
                newGrade.attributes.Add(attr.Clone());
            }
            return newGrade;
        }

        /// <summary>
        /// The label of the grade row.
        /// </summary>
        public string GetShortWord()
        {
            switch (gradeType)
            {
                case EffectGradeEnum.SkillData:
                    return skillData.GetEffectGradeWord();
                case EffectGradeEnum.EffectData:
                    return effectData.GetEffectGradeName();
                case EffectGradeEnum.Quality:
                    return "品质+" + dataParam;
                case EffectGradeEnum.Element:
                    return "元素+" + ItemSystem.elementWordDict[element];
                case EffectGradeEnum.Tag:
                    return "类型+" + Item.tagWordsDict[tag];
                case EffectGradeEnum.PropertyLevelUp:
                    return property.GetWord();
                case EffectGradeEnum.ResultCount:
                    return "数量+" + dataParam;
                case EffectGradeEnum.Attribute:
                    string word = "";
                    foreach (var attr in attributes)
                    {
                        if (word != "") word += " ";
                        word += AttributeElement.AttrWordDict[attr.type] + (attr.num < 0 ? "" : "+") + attr.num;
                    }
                    return word;
                case EffectGradeEnum.ResultChannge:
                    return "变为" + ItemSystem.Instance.GetItemConfig(dataParam).name;
            }
            return "";
        }

        /// <summary>
        /// The tooltip of the grade row; null when the short word says it all.
        /// </summary>
        public string GetDescription()
        {
            switch (gradeType)
            {
                case EffectGradeEnum.SkillData:
                    return skillData.GetEffectGradeDescription();
                case EffectGradeEnum.EffectData:
                    return effectData.GetEffectGradeDescription();
                case EffectGradeEnum.PropertyLevelUp:
                    return property.GetDescription();
            }
            return null;
        }
    }
}

/*
 * Decides whether an item may go into an alchemy slot and names what the slot wants. IsItemFit is
 * the predicate that BagView.SortBagList(LoopInputLimit) installs as its filter, so the bag lists
 * only fitting items, and GetWord gives the matching label. Both read only the field that
 * inputType selects and ignore the others.
 */
using System;
using System.Collections.Generic;

namespace Alchemy
{
    /// <summary>
    /// What an alchemy slot accepts. inputType picks the field that is matched: itemID, tag,
    /// itemIDList, tagList, effectType (of the item's effects) or skillType (of its skills).
    /// </summary>
    [Serializable]
    public class LoopInputLimit
    {
        public LoopInputEnum inputType;
        public int itemID;
        public Item.TagEnum tag;
        public List<int> itemIDList = new List<int>();
        public List<Item.TagEnum> tagList = new List<Item.TagEnum>();
        public ItemEffectEnum effectType;
        public SkillEnum skillType;

        /// <summary>
        /// With ItemID the item's itemID must equal itemID exactly. Nothing fits with an empty
        /// itemIDList or tagList, or with an item that has no effects or skills. Any inputType not
        /// handled here also gives false, which empties a filtered bag.
        /// </summary>
        public bool IsItemFit(Item item)
        {
            switch (inputType)
            {
                case LoopInputEnum.ItemID:
                    return item.itemID == itemID;
                case LoopInputEnum.Tag:
                    return item.tags.Contains(tag);
                case LoopInputEnum.ItemIDList:
                    return itemIDList.Contains(item.itemID);
                case LoopInputEnum.TagList:
                    // Any one of the listed tags is enough.
                    foreach (var listTag in tagList)
                    {
                        if (item.tags.Contains(listTag)) return true;
                    }
                    return false;
                case LoopInputEnum.EffectType:
                    foreach (var effect in item.effectDatas)
                    {
                        if (effect.type == effectType) return true;
                    }
                    return false;
                case LoopInputEnum.SkillType:
                    foreach (var skill in item.skillDatas)
                    {
                        if (skill.skillKey == skillType) return true;
                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// The words for what the slot accepts; the choices of a list are joined by "/".
        /// </summary>
        public string GetWord()
        {
            // Names for ItemID and ItemIDList come from ItemSystem.Instance, which must be set
            // before this is called. Two listed IDs with names A and B give "A/B". An empty list
            // gives an empty string, and so does an unhandled inputType.
            switch (inputType)
            {
                case LoopInputEnum.ItemID:
                    return ItemSystem.Instance.GetItemConfig(itemID).name;
                case LoopInputEnum.Tag:
                    return Item.tagWordsDict[tag];
                case LoopInputEnum.ItemIDList:
                    List<string> names = new List<string>();
                    foreach (var id in itemIDList)
                    {
                        names.Add(ItemSystem.Instance.GetItemConfig(id).name);
                    }
                    return string.Join("/", names);
                case LoopInputEnum.TagList:
                    List<string> tagWords = new List<string>();
                    foreach (var listTag in tagList)
                    {
                        tagWords.Add(Item.tagWordsDict[listTag]);
                    }
                    return string.Join("/", tagWords);
                case LoopInputEnum.EffectType:
                    return ItemEffectBase.EffectDict[effectType].name;
                case LoopInputEnum.SkillType:
                    return SkillBase.skillDict[skillType].name;
            }
            return "";
        }
    }
}

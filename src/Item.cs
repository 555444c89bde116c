/*
 * Models one inventory item: its config ID, integer quality, tags, elements, and the attributes,
 * properties, effects and skills it carries, each held in a list that the constructor creates.
 * Static per-ID data lives in Item.Config objects looked up through
 * ItemSystem.Instance.itemConfigDict, so ItemSystem must be initialized before most methods here
 * run. UpdateAttr rebuilds attributes from the config. Properties, effects and skills are merged
 * in through the Add methods, which combine entries of the same type instead of duplicating them.
 * Effects and properties forward their behaviour to handler objects looked up by type, and effect
 * and skill parameters move between a dictionary and a serializable list through BeforeSave and
 * AfterLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Alchemy;

namespace Alchemy
{
    [Serializable]
    public class Item
    {
        /// <summary>
        /// The material kinds take implicit values 0 through 11, and the grouping tags from Total
        /// on are pinned to 101-105. Unity stores enum fields by integer value, so inserting or
        /// reordering members changes what stored config data means.
        /// </summary>
        public enum TagEnum
        {
            Equip,//法宝
            Supply,//辅助

            Mineral,//矿物
            Wood,
            Herb,//药草

            Fur,//毛皮
            Bone,//骨

            Honey,//蜜
            Seasoning,//调味

            Flower,//花

            Cloth,//法衣
            Jade,//玉

            Total = 101,
            Material = 102,//基料
            HalfFinishedProduct = 103,
            FinishedProduct = 104,
            ClothElse = 105,//法衣成品
        }
        [Serializable]
        public enum ElementEnum
        {
            Water,
            Fire,
            Air,
            Thunder,
        }

        /// <summary>
        /// Static data for one item ID, loaded by ItemSystem into itemConfigDict. Items copy tags
        /// and elements from it once, but look it up again whenever they need attributes or quality
        /// thresholds.
        /// </summary>
        [Serializable]
        public class Config
        {
            public string name;
            public int itemID;
            public string description;
            public TagEnum[] tags;
            public ElementEnum[] element;
            public string icon;
            public AttributeElement[] defaultAttributes;
            public AttributeElement[] extraAttributes;
            public float extraAttrQualityStart;//额外属性的加成开始位置。
            public float extraAttrQualityEnd; //总属性为默认+额外*额外系数，额外系数在start到end均匀变化
            /// <summary>
            /// qualityStartLine is the quality an item must exceed before its element count rises
            /// above 1, and qualityInterval is how many quality points each further element costs.
            /// </summary>
            public float qualityInterval = 1;
            public float qualityStartLine = 30;
           
        }

        public int itemID;
        /// <summary>
        /// UpdateAttr and UpdateElementCount both read quality, so call them again after changing
        /// it.
        /// </summary>
        public int quality;
        public List<TagEnum> tags;
        public List<ElementEnum> element;
        public List<EffectData> effectDatas;
        public List<Property> properties;
        public List<SkillData> skillDatas;
        public List<AttributeElement> attributes;

        /// <summary>
        /// Derived from quality by UpdateElementCount; nothing here recomputes it when quality
        /// changes.
        /// </summary>
        public int elementCount;
        public AlchemyRecord alchemyRecord;

        /// <summary>
        /// Every list starts empty and non-null so the Add methods, Reset and Clone can work on a
        /// fresh item; itemID and quality stay 0 until set.
        /// </summary>
        public Item()
        {
            tags = new List<TagEnum>();
            element = new List<ElementEnum>();
            effectDatas = new List<EffectData>();
            properties = new List<Property>();
            skillDatas = new List<SkillData>();
            attributes = new List<AttributeElement>();
        }

        /// <summary>
        /// An ID absent from itemConfigDict throws KeyNotFoundException. The config arrays are
        /// copied into new lists, so tagging the item leaves the config untouched. UpdateAttr runs
        /// with the current quality, which is 0 on a fresh item, so extra attributes are skipped
        /// unless quality already exceeds extraAttrQualityStart or UpdateAttr runs again, as
        /// InitNewItem does.
        /// </summary>
        public void ParseDataFromConfig(int itemID)
        {
            this.itemID = itemID;
            Config config = ItemSystem.Instance.itemConfigDict[itemID];

            tags = new List<TagEnum>(config.tags);
            element = new List<ElementEnum>(config.element);
            UpdateAttr();
        }
        public void ParseDataFromConfig()
        {
            ParseDataFromConfig(itemID);
        }

        /// <summary>
        /// Returns the item to its config tags and elements with quality 0, dropping tags added
        /// later such as Total or Material. Attributes are cleared, not rebuilt, so they stay empty
        /// until UpdateAttr runs; itemID and alchemyRecord are kept.
        /// </summary>
        public void Reset()
        {

            Config config = ItemSystem.Instance.itemConfigDict[itemID];
            quality = 0;
            tags.Clear();
            tags.AddRange(config.tags);
            element.Clear();
            element.AddRange(config.element);
            effectDatas.Clear();
            properties.Clear();
            skillDatas.Clear();
            attributes.Clear();
            elementCount = 0;
        }

        public Config GetConfig()
        {
            return ItemSystem.Instance.itemConfigDict[itemID];
        }

        public void UpdateElementCount()
        {
            var config = ItemSystem.Instance.itemConfigDict[itemID];
            if (quality > config.qualityStartLine)
            {
                elementCount = Mathf.FloorToInt((quality - config.qualityStartLine) / config.qualityInterval) + 2;

            }
            else
            {
                elementCount = 1;
            }
        }

        /// <summary>
        /// Rebuilds attributes from scratch, so anything added earlier through AddAttribute is
        /// lost. Default attributes go through AddAttribute, which merges entries of the same type.
        /// </summary>
        public void UpdateAttr()
        {
            attributes.Clear();
            var config = ItemSystem.Instance.itemConfigDict[itemID];
            if(config.defaultAttributes != null)
            {
                foreach(var attr in config.defaultAttributes)
                {
                    AddAttribute(attr);
                }
            }
            if(config.extraAttributes != null)
            {
                if (quality > config.extraAttrQualityStart)
                {
                    // The factor grows linearly from the start quality. With start 20 and end 60,
                    // quality 40 gives 0.5, so an extra attribute of 10 adds 5; quality 80 gives
                    // 1.5, because nothing caps the factor at the end quality.
                    float xishu = (quality - config.extraAttrQualityStart) / (config.extraAttrQualityEnd - config.extraAttrQualityStart);
                    foreach (var attr in config.extraAttributes)
                    {
                        // Scaling a clone keeps the config's own extra attribute values the same
                        // across repeated calls.
                        var newAttr = attr.Clone();
                        newAttr.num *= xishu;
                        AddAttribute(newAttr);
                    }
                }
            }
        }

        /// <summary>
        /// Exploration state is reset first. The item's attributes, skills and properties are then
        /// handed to the member, and the effects run last through their handler in
        /// ItemEffectBase.EffectDict, keyed by effect type.
        /// </summary>
        public void EquipPutOnCallback(Adventurer member)
        {
            ResetExplorationState(member);
            member.AddAttr(attributes);
            foreach(var skill in skillDatas)
            {
                member.AddSkill(skill);
            }
            foreach(var prop in properties)
            {
                member.AddProperty(prop);
            }
            foreach(var effect in effectDatas)
            {
                ItemEffectBase.EffectDict[effect.type].EquipPutOnCallback(member, this, effect);
            }
        }

        /// <summary>
        /// Each input is added into the existing entry of the same type by summing num, or appended
        /// as a clone when its type is new, so the caller's objects are never stored. Entries whose
        /// total reaches exactly 0 are dropped: an entry of 5 plus an input of -5 of the same type
        /// disappears. Zero removal and sorting run once after the whole list is merged, and the
        /// order comes from AttributeElement's own comparison.
        /// </summary>
        public void AddAttribute(List<AttributeElement> attributeElements)
        {
            foreach(var inputAttr in attributeElements)
            {
                bool exist = false;
                foreach(var attr in attributes)
                {
                    if(inputAttr.type == attr.type)
                    {
                        attr.num += inputAttr.num;
                        exist = true;
                    }
                }
                if(!exist)
                {
                    attributes.Add(inputAttr.Clone());
                }
            }
            for(int i=attributes.Count-1;i>=0;i--)
            {
                if(attributes[i].num == 0)
                {
                    attributes.RemoveAt(i);
                }
            }
            attributes.Sort();
        }

        /// <summary>
        /// Single-entry form of the merge above; it prunes zero totals and sorts after every call.
        /// </summary>
        public void AddAttribute(AttributeElement inputAttr)
        {
            bool exist = false;
            foreach (var attr in attributes)
            {
                if (inputAttr.type == attr.type)
                {
                    attr.num += inputAttr.num;
                    exist = true;
                }
            }
            if (!exist)
            {
                attributes.Add(inputAttr.Clone());
            }
            for (int i = attributes.Count - 1; i >= 0; i--)
            {
                if (attributes[i].num == 0)
                {
                    attributes.RemoveAt(i);
                }
            }
            attributes.Sort();
        }

        /// <summary>
        /// A value type, so an entry read from the properties list is a copy; changing it leaves
        /// the list entry alone unless the copy is written back.
        /// </summary>
        [Serializable]
        public struct Property
        {
            public ItemPropertyEnum type;
            public int level;

            /// <summary>
            /// Raises the level by extraLevel but never past the handler's maxLevel: level 3 plus 2
            /// with maxLevel 4 gives 4. It changes this copy and returns it, so callers must store
            /// the result.
            /// </summary>
            public Property LevelUp(int extraLevel)
            {
                int maxLevel = GetItemPropertyBase().maxLevel;
                if (level + extraLevel > maxLevel)
                {
                    level = maxLevel;
                }
                else
                {
                    level += extraLevel;
                }
                return this;
            }

            public ItemPropertyBase GetItemPropertyBase()
            {
                return ItemPropertyBase.PropertyDict[type];
            }

            /// <summary>
            /// Skips the callback when the registry maps this type to null.
            /// </summary>
            public void MixCallback(Item item)
            {
                var propBase = GetItemPropertyBase();
                if (propBase != null)
                {
                    propBase.AlchemyMixCallback(item, this);
                }
            }

            public string GetTypeWord()
            {
                return ItemPropertyBase.GetTypeWord(type);
            }

            /// <summary>
            /// Appends the word that numberTranDict01 holds for the level, using the level as the
            /// key.
            /// </summary>
            public string GetWord()
            {
                return ItemPropertyBase.GetTypeWord(type) + AlchemySystem.numberTranDict01[level];
            }

            public void BattleStartCallback(CharacterComponent character)
            {
                GetItemPropertyBase().BattleStartCallback(character, this);
            }
            public void BattleEndCallback(Adventurer adventurer)
            {
                GetItemPropertyBase().BattleEndCallback(adventurer, this);
            }

            public void PutOnCallback(Adventurer adventurer)
            {
                GetItemPropertyBase().PutOnCallback(adventurer, this);
            }

            public string GetDescription()
            {
                return GetItemPropertyBase().description;
            }
        }

        /// <summary>
        /// Random block of int results that also carries a property ID and a minimum and maximum
        /// level.
        /// </summary>
        [Serializable]
        public class PropertyLevelRandomBlock : RandomBlock<int>
        {
            public int propertyID;
            public int maxLevel;
            public int minLevel;
        }

        /// <summary>
        /// One effect on an item: its type, level and string parameters, with behaviour supplied by
        /// the ItemEffectBase handler for its type. paramDict holds parameters at run time, and
        /// paramStreams is the list form that Unity's serializer can store, since it does not
        /// serialize Dictionary fields.
        /// </summary>
        [Serializable]
        public class EffectData
        {
            public ItemEffectEnum type;
            public int level;
            public Dictionary<string, string> paramDict = new Dictionary<string, string>();
            public List<StringDictStream> paramStreams = new List<StringDictStream>();

            /// <summary>
            /// Rebuilds paramStreams from paramDict. It must run before serialization, or any
            /// changes made to paramDict since the last call are not saved. A null paramDict leaves
            /// the existing streams as they are.
            /// </summary>
            public void BeforeSave()
            {
                if (paramDict == null) return;
                paramStreams = new List<StringDictStream>();
                foreach (var key in paramDict.Keys)
                {
                    paramStreams.Add(new StringDictStream
                    {
                        key = key,
                        value = paramDict[key],
                    });
                }
            }
            /// <summary>
            /// Refills paramDict from paramStreams after loading; when two entries share a key, the
            /// later one wins. A null stream list leaves paramDict untouched.
            /// </summary>
            public void AfterLoad()
            {
                if (paramStreams == null) return;
                if (paramDict == null) paramDict = new Dictionary<string, string>();
                paramDict.Clear();
                for (int i = 0; i < paramStreams.Count; i++)
                {
                    paramDict[paramStreams[i].key] = paramStreams[i].value;
                }
            }
            /// <summary>
            /// The clone gets new dictionary and list containers, so adding or removing parameters
            /// on it does not affect the original.
            /// </summary>
            public EffectData Clone()
            {
                return new EffectData
                {
                    type = type,
                    level = level,
                    paramDict = new Dictionary<string, string>(paramDict),
                    paramStreams = new List<StringDictStream>(paramStreams),
                };
            }

            public ItemEffectBase GetItemEffectBase()
            {
                return ItemEffectBase.EffectDict[type];
            }

            public void MixCallback(Item item)
            {
                GetItemEffectBase().AlchemyMixCallback(item, this);
            }

            /// <summary>
            /// Takes the source's type and level first, so its parameters are merged by the handler
            /// of the new type.
            /// </summary>
            public void Paste(EffectData targetEffectData)
            {
                this.type = targetEffectData.type;
                this.level = targetEffectData.level;
                AddParam(targetEffectData);

            }

            public void BattleStartCallback(CharacterComponent character, Item item)
            {
                GetItemEffectBase().BattleStartCallback(character, item, this);
            }

            public void BattleEndCallback(Adventurer adventurer, Item item,CharacterComponent character)
            {
                GetItemEffectBase().BattleEndCallback(adventurer, item, this, character);
            }

            public string GetNameAndLevel()
            {
                return GetItemEffectBase().GetEffectDataNameAndLevel(this);
            }

            public string GetDescription()
            {
                return GetItemEffectBase().GetDescription(this);
            }

            /// <summary>
            /// How two parameter sets combine is decided entirely by the handler's AddParam.
            /// </summary>
            public void AddParam(EffectData effectData)
            {
                GetItemEffectBase().AddParam(this, effectData);
            }

            public void ResetExplorationState(Adventurer adventurer, Item item)
            {
                GetItemEffectBase().ResetExplorationState(adventurer, item, this);
            }

            public string GetIconNumberWord()
            {
                return GetItemEffectBase().GetIconNumberWord(this);
            }

            public string GetEffectGradeName()
            {
                return GetItemEffectBase().GetEffectGradeName(this);
            }

            public string GetEffectGradeDescription()
            {
                return GetItemEffectBase().GetEffectGradeDescription(this);
            }

        }

        [Serializable]
        public struct EffectGradeRecord
        {
            public int loopIndex;
            public int effecGradelevel;
        }

        [Serializable]
        public struct IDAndRate
        {
            public int id;
            [Range(0, 100)]
            public int rate;//几率必须整数 
        }

        [Serializable]
        public struct IDAndKey
        {
            public int id;
            public string key;
        }


        /// <summary>
        /// Describes a drop: each listed ID is rolled separately, and the optional keys select an
        /// extra property type group and a property level table from ItemSystem.
        /// </summary>
        [Serializable]
        public class GenerateConfig
        {
            public List<IDAndRate> itemList;
            public string extraPropertyConfig;
            public string extraPropertyLevelConfig;

            /// <summary>
            /// Null or unknown keys yield null groups, and InitNewItem then uses the common
            /// property groups instead. Every generated item is tagged Material, in addition to the
            /// Total tag that InitNewItem adds.
            /// </summary>
            public List<Item> GetGenerateItems(QualityRandomConfig qualityRandomConfig)
            { 
                List<Item> items = new List<Item>();
                RandomGroup<ItemPropertyEnum> extraRG = ItemSystem.Instance.GetExtraPropertyGP(extraPropertyConfig);
                PropertyLevelTable propLevelTable = ItemSystem.Instance.GetPropertyLevelTable(extraPropertyLevelConfig);
                foreach (var idRate in itemList)
                {
                    // The int overload of UnityEngine.Random.Range returns 0 to 99, so a rate of
                    // 30 passes on 30 of the 100 values; 100 always passes and 0 never does.
                    if(UnityEngine.Random.Range(0,100) < idRate.rate)
                    {
                        var quality = qualityRandomConfig.GetRandomQuality();
                        var item = ItemSystem.Instance.InitNewItem(idRate.id, quality, extraRG, propLevelTable);
                        item.AddTag(TagEnum.Material);

                        items.Add(item);
                    }

                }
                return items;
            }
        }


        /// <summary>
        /// Display words for tags, looked up by tag; ClothElse shares its word with
        /// FinishedProduct.
        /// </summary>
        public static Dictionary<TagEnum, string> tagWordsDict = new Dictionary<TagEnum, string>
        {
            {TagEnum.Equip, "法宝"},
            {TagEnum.Supply, "补给"},

            {TagEnum.Mineral, "矿物"},
            {TagEnum.Wood, "木料"},
            
            {TagEnum.Herb, "药草"},

            {TagEnum.Fur, "毛皮"},
            {TagEnum.Bone, "骨"},

            {TagEnum.Honey, "蜜"},
            {TagEnum.Seasoning, "调味"},

            {TagEnum.Flower, "花"},


            {TagEnum.Cloth, "法衣"},
            {TagEnum.Jade, "玉"},



            {TagEnum.Total, "全部"},
            {TagEnum.Material, "基料"},
            {TagEnum.HalfFinishedProduct, "工料"},
            {TagEnum.FinishedProduct, "成品"},
            {TagEnum.ClothElse, "成品"},
        };

        /// <summary>
        /// A skill already present gains exactly one level when the input's level is positive,
        /// whatever that level is, and always merges the input's parameters: existing level 2 with
        /// input level 3 becomes 3. A new skill is added as a clone at level 1, ignoring the
        /// input's level.
        /// </summary>
        public void AddSkillDataFromEffectGrade(SkillData inputSkilldata)
        {
            bool exist = false;
            foreach(var skillData in skillDatas)
            {
                if(skillData.skillKey == inputSkilldata.skillKey)
                {
                    exist = true;
                    if(inputSkilldata.level > 0)
                    {
                        skillData.level++;
                    }
                    skillData.AddParam(inputSkilldata);
                }
            }

            if(!exist)
            {
                var newSkillData = inputSkilldata.Clone();
                newSkillData.level = 1;
                skillDatas.Add(newSkillData);
            }
        }


        /// <summary>
        /// For an effect already present, the higher of the two levels is kept and the parameters
        /// are merged: existing level 2 with input level 1 stays 2. New effects are stored as
        /// clones.
        /// </summary>
        public void AddEffectData(EffectData inputEffectData)
        {
            bool exist = false;
            foreach (var effect in effectDatas)
            {
                if (effect.type == inputEffectData.type)
                {

                    exist = true;

                    if(effect.level < inputEffectData.level)
                    {
                        effect.level = inputEffectData.level;
                    }
                    effect.AddParam(inputEffectData);
                }
            }

            if (!exist)
            {
                effectDatas.Add(inputEffectData.Clone());
            }
        }
        /// <summary>
        /// Properties of type None are ignored. A duplicate type replaces the stored entry only
        /// when the input's level is strictly higher: stored 2 with input 3 gives 3, while input 2
        /// leaves the entry as it is. Because Property is a struct, the list element is reassigned
        /// rather than edited.
        /// </summary>
        public void AddProperty(Property property)
        {
            if(property.type == ItemPropertyEnum.None)
            {
                return;
            }

            bool exist = false;
            for (int i = 0; i < properties.Count; i++)
            {
                if(properties[i].type == property.type)
                {
                    exist = true;
                    if(properties[i].level < property.level)
                    {
                        properties[i] = property;
                    }
                }
            }
            if (!exist)
            {
                properties.Add(property);
            }
        }


        /// <summary>
        /// Adds each tag at most once, so tagging an item with Total or Material repeatedly never
        /// creates duplicates.
        /// </summary>
        public void AddTag(TagEnum tag)
        {
            if (!tags.Contains(tag))
            {
                tags.Add(tag);
            }
        }
        public void ResetExplorationState(Adventurer adventurer)
        {
            foreach(var effect in effectDatas)
            {
                effect.ResetExplorationState(adventurer, this);
            }
            foreach(var skill in skillDatas)
            {
                skill.ResetExplorationState(adventurer);
            }
        }

        /// <summary>
        /// Returns the first non-null icon word, checking every skill before any effect; returns
        /// null when none supplies one.
        /// </summary>
        public string GetEffectNumWord()
        {
            foreach (var skill in skillDatas)
            {
                string word = skill.GetIconNumberWord();
                if (word != null)
                {
                    return word;
                }
            }

            foreach (var effect in effectDatas)
            {
                string word = effect.GetIconNumberWord();
                if (word != null)
                {
                    return word;
                }
            }
            return null;
        }

        /// <summary>
        /// Must run before the item is serialized so that each effect's and skill's parameters are
        /// written to their list form; AfterLoad reverses this after loading.
        /// </summary>
        public void BeforeSave()
        {
            for (int i = 0; i < effectDatas.Count; i++)
            {
                effectDatas[i].BeforeSave();
            }
            foreach (var skill in skillDatas)
            {
                skill.BeforeSave();
            }
        }
        public void AfterLoad()
        {
            for (int i = 0; i < effectDatas.Count; i++)
            {
                effectDatas[i].AfterLoad();
            }
            foreach (var skill in skillDatas)
            {
                skill.AfterLoad();
            }
        }

        /// <summary>
        /// Effects, skills and attributes are cloned, while tags, elements and Property structs are
        /// copied by value. AlchemyRecord is a struct, but assigning it copies only the reference
        /// to its effectGradeRecords list, so the clone and the original share that list.
        /// </summary>
        public Item Clone()
        {
            Item newItem = new Item();
            newItem.itemID = this.itemID;
            newItem.quality = this.quality;
            newItem.elementCount = this.elementCount;
            newItem.alchemyRecord =  this.alchemyRecord ;
            foreach (var tag in tags)
            {
                newItem.tags.Add(tag);
            }
            foreach (var el in element)
            {
                newItem.element.Add(el);
            }
            foreach (var ed in effectDatas)
            {
                newItem.effectDatas.Add(ed.Clone());
            }
            foreach (var prop in properties)
            {
                newItem.properties.Add(prop);
            }
            foreach (var skill in skillDatas)
            {
                newItem.skillDatas.Add(skill.Clone());
            }
            foreach(var attr in attributes)
            {
                newItem.attributes.Add(attr.Clone());
            }
            return newItem;
        }

        [Serializable]
        public struct AlchemyRecord
        {
            public List<EffectGradeRecord> effectGradeRecords;
            public int inputCount;
        }
    }
}

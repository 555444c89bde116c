/*
 * Defines item effects and item properties as shared behaviour objects held in static tables keyed
 * by enum. Per-item state lives outside them, in Item.EffectData or Item.Property. ItemEffectBase
 * supplies empty hooks plus text getters and a parameter merge; ItemEffect01 uses them to keep a
 * supply pool that refills on reset and is spent after battle on healing and skill costs. Property
 * subclasses scale quality or supply at mix time, reduce health on put-on, or attach heal and
 * damage handlers at battle start, passing their level through CommonCBParams.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Alchemy
{
    /// <summary>
    /// 词条基础类
    /// </summary>
    public class ItemEffectBase
    {
        /// <summary>
        /// 词条类型
        /// </summary>
        public ItemEffectEnum type;
        public string name;
        public string description;
        /// <summary>
        /// 最大等级为负时，不可用材料提升
        /// </summary>
        public int maxLevel;
        /// <summary>
        /// One shared instance per effect type, with None mapped to null. Because instances are
        /// shared, per-item values must live in the EffectData passed to each hook.
        /// </summary>
        public static Dictionary<ItemEffectEnum, ItemEffectBase> EffectDict = new Dictionary<ItemEffectEnum, ItemEffectBase>()
        {
            {ItemEffectEnum.None,null },
            {ItemEffectEnum.Effect01_Supply,new ItemEffect01() },
        };
        /// <summary>
        /// Default hooks do nothing; a subclass overrides only the moments it reacts to.
        /// </summary>
        public virtual void  EquipPutOnCallback(Adventurer adventurer, Item item, Item.EffectData effectData)
        {

        }
        public virtual void BattleEndCallback(Adventurer adventurer, Item item, Item.EffectData effectData,CharacterComponent character)
        {

        }

        public virtual void BattleStartCallback(CharacterComponent character,Item item, Item.EffectData effectData)
        {

        }

        public virtual void AlchemyInputCallback(Item resultItem,  Item materialItem,Item.EffectData effectData)
        {

        }

        public virtual void AlchemyMixCallback(Item resultItem, Item.EffectData effectData)
        {

        }

        /// <summary>
        /// 获取名称和等级的描述
        /// </summary>
        /// <returns></returns>
        public virtual string GetEffectDataNameAndLevel(Item.EffectData effectData)
        {
            // The level is used as a key into AlchemySystem.numberTranDict01 to get its display
            // word, which is joined to the name with a middle dot.
            return name + "·" + AlchemySystem.numberTranDict01[effectData.level];
        }

        /// <summary>
        /// 获取名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetCommonShortName(Item.EffectData effectData)
        {
            return name;
        }

        /// <summary>
        /// Merges an incoming effect's parameters into this one in place. Stream entries are added
        /// only if absent, and keys missing here are copied. For shared keys, the larger number
        /// wins when both sides parse as floats; if either fails to parse, the existing text stays.
        /// Example: an existing "3" against an input "5" becomes "5", while "abc" against "5" stays
        /// "abc".
        /// </summary>
        public virtual void AddParam(Item.EffectData effectData, Item.EffectData inputEffectData)
        {
            //流部分进行合并
            for (int i=0;i< inputEffectData.paramStreams.Count; i++)
            {
                // Contains keeps each stream entry only once, in first-seen order.
                if (!effectData.paramStreams.Contains(inputEffectData.paramStreams[i]))
                {
                    effectData.paramStreams.Add(inputEffectData.paramStreams[i]);
                }
            }
            foreach (string key in inputEffectData.paramDict.Keys)
            {
                if (!effectData.paramDict.ContainsKey(key))
                {
                    effectData.paramDict[key] = inputEffectData.paramDict[key];
                }
                else
                {
                    //对数值进行比较，取大
                    float effectDatavalue;
                    float inputValue;
                    bool isAnalysisEffectData = float.TryParse(effectData.paramDict[key], out effectDatavalue);
                    bool isAnalysisInput = float.TryParse(inputEffectData.paramDict[key], out inputValue);
                    if (isAnalysisEffectData && isAnalysisInput)
                    {
                        if (effectDatavalue < inputValue)
                        {
                            effectData.paramDict[key] = inputEffectData.paramDict[key];
                        }
                    }
                }

            }
        }

        public virtual void ResetExplorationState(Adventurer adventurer, Item item, Item.EffectData effectData)
        {

        }


        public virtual string GetIconNumberWord(Item.EffectData effectData)
        {
            // By default no number is shown on the icon; ItemEffect01 overrides this with its
            // remaining supply.
            return null;
        }

        public virtual string GetDescription(Item.EffectData effectData)
        {
            return description;
        }

        /// <summary>
        /// The default grade name and description fall back to the plain name and description.
        /// </summary>
        public virtual string GetEffectGradeName(Item.EffectData effectData) 
        {
            return name;
        }

        public virtual string GetEffectGradeDescription(Item.EffectData effectData)
        {
            return description;
        }
    }


    /// <summary>
    /// Supply effect: maxSupply is the pool size and leftSupply the amount remaining, both stored
    /// as text in the effect's paramDict.
    /// </summary>
    public class ItemEffect01:ItemEffectBase
    {
        public ItemEffect01()
        {
            type = ItemEffectEnum.Effect01_Supply;
            name = "补给";
            description = "恢复战后状态,释放的技能与损失生命都会消耗补给。";
        }

        public override void ResetExplorationState(Adventurer adventurer, Item item, Item.EffectData effectData)
        {
            // Refills the pool to its maximum; maxSupply must already exist, or the lookup throws.
            effectData.paramDict["leftSupply"] = effectData.paramDict["maxSupply"];
        }

        public override void BattleEndCallback(Adventurer adventurer, Item item, Item.EffectData effectData,CharacterComponent character)
        {

            float leftSupply = float.Parse(effectData.paramDict["leftSupply"]);
            // An empty pool skips both healing and skill charging, so skills used in this battle
            // are not marked as charged.
            if (leftSupply <= 0)
            {
                return;
            }
            //优先回复生命
            CharacterComponent.Attribute attribute= adventurer.attribute;
            if (attribute.health<attribute.maxHealth)
            {
                if (leftSupply>(attribute.maxHealth- attribute.health))
                {
                    leftSupply -= (attribute.maxHealth - attribute.health);
                    attribute.health = attribute.maxHealth;
                }
                else
                {
                    attribute.health += leftSupply;
                    leftSupply = 0;
                }
            }

            // Skill costs are charged after healing and can push supply below zero before the
            // clamp. The SupplyCal marker set on each skill record stops a later battle-end call
            // from charging the same record again.
            foreach (var skillRecord in character.SkillRecord)
            {
                //不可重复计算同一次战斗中的同一技能
                if (!skillRecord.paramDict.ContainsKey("SupplyCal"))
                {
                    leftSupply -= skillRecord.skillData.GetSupplyExpend();
                    skillRecord.paramDict["SupplyCal"] = "";
                }
            }
            // Clamps at zero, then stores the value truncated to an int, so 12.7 is saved as "12".
            if (leftSupply<0)
            {
                leftSupply = 0;
            }
            effectData.paramDict["leftSupply"] =((int) leftSupply).ToString();
        }

        public override string GetIconNumberWord(Item.EffectData effectData)
        {
            // Shows the remaining supply on the icon; leftSupply must exist.
            return effectData.paramDict["leftSupply"];
        }

        public override string GetDescription(Item.EffectData effectData)
        {
            return description+string.Format("\n最大补给:{0}",effectData.paramDict["maxSupply"]);
        }

        public override string GetEffectGradeName(Item.EffectData effectData)
        {
            // A negative level marks a pure max-supply bonus, so both the name and the description
            // show the bonus amount instead.
            if (effectData.level < 0)
            {
                return "最大补给+" + effectData.paramDict["maxSupply"];
            }
            return name;
        }
        public override string GetEffectGradeDescription(Item.EffectData effectData)
        {
            if (effectData.level < 0)
            {
                return string.Format("增加最大补给:{0}", effectData.paramDict["maxSupply"]);
            }
            return description;
        }

        public override void AddParam(Item.EffectData effectData, Item.EffectData inputEffectData)
        {
            // An input with level below 1 that carries maxSupply adds its amount to this pool, or
            // sets it if there is none. It then refills leftSupply to the new maximum and skips
            // the base merge. Example: a max of "30" plus an input of "20" gives "50", with
            // leftSupply "50". Any other input goes through the base merge, where maxSupply simply
            // takes the larger value.
            if (inputEffectData.level < 1 && inputEffectData.paramDict.ContainsKey("maxSupply"))
            {
                if (effectData.paramDict.ContainsKey("maxSupply"))
                {

                    float maxSupplyNum = float.Parse(effectData.paramDict["maxSupply"]) + float.Parse(inputEffectData.paramDict["maxSupply"]);
                    effectData.paramDict["maxSupply"] = maxSupplyNum.ToString();
                }
                else
                {
                    effectData.paramDict["maxSupply"] = inputEffectData.paramDict["maxSupply"];
                }
                effectData.paramDict["leftSupply"] = effectData.paramDict["maxSupply"];
                return;
            }
            base.AddParam(effectData, inputEffectData);



        }
    }



    /// <summary>
    /// Shared behaviour for each kind of property; an item's own level travels in Item.Property and
    /// is passed to every hook.
    /// </summary>
    public class ItemPropertyBase
    {
        public ItemPropertyEnum key;
        public string name;
        public string description;

        public int maxLevel;
        /// <summary>
        /// One instance per property enum, with None mapped to null; GetTypeWord reads display
        /// names from this table.
        /// </summary>
        public static Dictionary<ItemPropertyEnum, ItemPropertyBase> PropertyDict = new Dictionary<ItemPropertyEnum, ItemPropertyBase>()
        {
            {ItemPropertyEnum.None,null},
            {ItemPropertyEnum.HighQuality,new ItemProperty01() },
            {ItemPropertyEnum.Sheild01,new ItemProperty02() },
            {ItemPropertyEnum.Sheild02,new ItemProperty03() },
            {ItemPropertyEnum.Heal01,new ItemProperty04() },
            {ItemPropertyEnum.Heal02,new ItemProperty05() },
            {ItemPropertyEnum.Health01,new ItemProperty06() },
            {ItemPropertyEnum.AttackPrimary01,new ItemProperty07() },
            {ItemPropertyEnum.Supply01,new ItemProperty08() },
            {ItemPropertyEnum.AttackFire01,new ItemProperty09() },
            {ItemPropertyEnum.AttackWater01,new ItemProperty10() },
            {ItemPropertyEnum.AttackAir01,new ItemProperty11() },
            {ItemPropertyEnum.AttackThunder01,new ItemProperty12() },
        };

        /// <summary>
        /// 进行调和时调用
        /// </summary>
        public virtual void AlchemyMixCallback(Item item, Item.Property property)
        {

        }

        /// <summary>
        /// Battle, put-on and mix hooks do nothing by default; subclasses override only the ones
        /// they use.
        /// </summary>
        public virtual void BattleStartCallback(CharacterComponent character, Item.Property property)
        {

        }

        public virtual void BattleEndCallback(Adventurer teamMember, Item.Property property)
        {

        }

        public virtual void PutOnCallback(Adventurer teamMember,Item.Property property)
        {

        }

        public static string GetTypeWord(ItemPropertyEnum propertyEnum)
        {
            return PropertyDict[propertyEnum].name;
        }
    }

    /// <summary>
    /// 极品
    /// </summary>
    public class ItemProperty01:ItemPropertyBase
    {
        /// <summary>
        /// Levels 1 to 3 pick a 20%, 30% or 40% raise, since level is used as a 1-based index.
        /// </summary>
        private float[] param01 = { 0.2f, 0.3f, 0.4f };

        public ItemProperty01()
        {
            key = ItemPropertyEnum.HighQuality;
            name = "精品";
            description = "成色品级提升";
            maxLevel = 3;
        }

        public override void AlchemyMixCallback(Item item, Item.Property property)
        {
            // Quality is scaled, then truncated to an int: quality 100 at level 1 gives 120.
            item.quality=(int)(item.quality*(1+ param01[property.level-1]));
        }
    }
    /// <summary>
    /// 为自己附加护盾值
    /// </summary>
    public class ItemProperty02 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.5f, 1 };

        public ItemProperty02()
        {
            key = ItemPropertyEnum.Sheild01;
            name = "护身";
            description = "施加在自己身上的护盾效果提升";
            maxLevel = 4;
        }

        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            // Stores the level under a fixed key on the character, so the shared handler, which
            // receives no property, can read it back from the target or the caster.
            character.CommonCBParams["Property.Sheild01"] = property.level.ToString();

            character.BeforeHealFun_1 += SheildAdjustFun;
        }

        private void SheildAdjustFun(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref HealType amountType,bool isTarget)
        {
            // Acts only in calls where isTarget is true, reading the level from the target, so it
            // scales shields the holder receives.
            if(!isTarget)
            {
                return;
            }
            if (amountType == HealType.sheild && target.CommonCBParams.ContainsKey("Property.Sheild01"))
            {
                int level = int.Parse(target.CommonCBParams["Property.Sheild01"]);
                // Example: level 3 multiplies a shield of 40 by 1.5, giving 60.
                amount = amount * (param01[level - 1] + 1);
            }
        }
    }

    /// <summary>
    /// 自身施加的护盾提升
    /// </summary>
    public class ItemProperty03 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.5f, 1 };

        public ItemProperty03()
        {
            key = ItemPropertyEnum.Sheild02;
            name = "盾云";
            description = "自身施加的护盾效果提升";
        }

        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            character.CommonCBParams["Property.Sheild02"] = property.level.ToString();

            character.BeforeHealFun_1 += SheildAdjustFun;
        }

        private void SheildAdjustFun(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref HealType amountType, bool isTarget)
        {
            // The opposite side of ItemProperty02: it acts when isTarget is false and reads the
            // level from the caster, so it scales shields the holder gives.
            if (isTarget)
            {
                return;
            }
            if (amountType == HealType.sheild && caster.CommonCBParams.ContainsKey("Property.Sheild02"))
            {
                int level = int.Parse(caster.CommonCBParams["Property.Sheild02"]);
                amount = amount * (param01[level - 1] + 1);
            }
        }
    }

    /// <summary>
    /// 增强自身收到的治疗
    /// </summary>
    public class ItemProperty04 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.5f, 1 };

        public ItemProperty04()
        {
            key = ItemPropertyEnum.Heal01;
            name = "生脉";
            description = "施加在自身的治疗效果提升";
            maxLevel = 4;
        }

        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            character.CommonCBParams["Property.Heal01"] = property.level.ToString();

            character.BeforeHealFun_1 += HealAdjustFun;
        }

        private void HealAdjustFun(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref HealType amountType, bool isTarget)
        {
            // Runs as the healed target, the holder.
            if (!isTarget)
            {
                return;
            }
            if (amountType == HealType.health && target.CommonCBParams.ContainsKey("Property.Heal01"))
            {
                int level = int.Parse(target.CommonCBParams["Property.Heal01"]);
                // Example: level 4 doubles a heal of 50 to 100.
                amount = amount * (param01[level - 1] + 1);
            }
        }
    }

    /// <summary>
    /// 自身施加的治疗提升
    /// </summary>
    public class ItemProperty05 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.5f, 1 };

        public ItemProperty05()
        {
            key = ItemPropertyEnum.Heal02;
            name = "春风";
            description = "自身施加的治疗效果提升";
            maxLevel = 4;
        }

        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            character.CommonCBParams["Property.Heal02"] = property.level.ToString();

            character.BeforeHealFun_1 += HealAdjustFun;
        }

        private void HealAdjustFun(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref HealType amountType, bool isTarget)
        {
            // Runs as the healer, the holder.
            if (isTarget)
            {
                return;
            }
            if (amountType == HealType.health && caster.CommonCBParams.ContainsKey("Property.Heal02"))
            {
                int level = int.Parse(caster.CommonCBParams["Property.Heal02"]);
                amount = amount * (param01[level - 1] + 1);
            }
        }
    }

    /// <summary>
    /// 生命值提升
    /// </summary>
    public class ItemProperty06 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.5f, 1 };
        private float[] param02 = { 10, 50, 100, 200 };
        public ItemProperty06()
        {
            key = ItemPropertyEnum.Health01;
            name = "铁骨";
            description = "生命值提升";
            maxLevel = 4;
        }

        public override void PutOnCallback(Adventurer teamMember, Item.Property property)
        {
            // Multiplies health first, then adds the flat amount: level 3 turns 100 into 100 × 1.5
            // + 100 = 250.
            teamMember.attribute.health*= (param01[property.level -1]+1);
            teamMember.attribute.health += param02[property.level - 1];
        }

    }

    /// <summary>
    /// 增强物理攻击
    /// </summary>
    public class ItemProperty07 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.3f, 0.5f };
        private float[] param02 = { 0.05f, 0.1f, 0.15f, 0.2f };

        public ItemProperty07()
        {
            key = ItemPropertyEnum.AttackPrimary01;
            name = "锋锐";
            description = "物理伤害提升，生命值降低";
            maxLevel = 4;
        }

        public override void PutOnCallback(Adventurer teamMember, Item.Property property)
        {
            // The put-on cost lowers health: level 4 takes 100 to about 80.
            teamMember.attribute.health *= (1-param02[property.level - 1]);
        }

        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            character.CommonCBParams["Property.AttackPrimary01"] = property.level.ToString();
            character.BeforeDamageFun_1 += DamageAdjust;
        }

        private void DamageAdjust(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref DamageType amountType, bool isTarget)
        {
            if (isTarget)
            {
                return;
            }
            // Only Primary damage dealt by the holder is raised; level 2 turns 100 into about 120.
            if (amountType == DamageType.Primary && caster.CommonCBParams.ContainsKey("Property.AttackPrimary01"))
            {
                int level = int.Parse(caster.CommonCBParams["Property.AttackPrimary01"]);
                amount = amount * (param01[level - 1] + 1);
            }
        }
    }

    /// <summary>
    /// 补给提升
    /// </summary>
    public class ItemProperty08 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.3f , 0.4f};

        public ItemProperty08()
        {
            key = ItemPropertyEnum.Supply01;
            name = "丰盛";
            description = "补给品补给量提升";
            maxLevel = 3;
        }

        public override void AlchemyMixCallback(Item item, Item.Property property)
        {
            // Every effect on the item must carry maxSupply, because each one is parsed. Each pool
            // is scaled, and leftSupply is refilled to the new maximum. Example: level 1 turns
            // "50" into about 55.
            for(int i=0;i< item.effectDatas.Count;i++)
            {
                float newMaxSupply= float.Parse(item.effectDatas[i].paramDict["maxSupply"]);
                newMaxSupply *= (1 + param01[property.level - 1]);
                item.effectDatas[i].paramDict["maxSupply"] = newMaxSupply.ToString();
                item.effectDatas[i].paramDict["leftSupply"] = item.effectDatas[i].paramDict["maxSupply"];
            }
        }
    }

    /// <summary>
    /// 增强火焰攻击
    /// </summary>
    public class ItemProperty09 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.3f, 0.5f };
        private float[] param02 = { 0.05f, 0.1f, 0.15f, 0.2f };

        public ItemProperty09()
        {
            key = ItemPropertyEnum.AttackFire01;
            name = "焚烧";
            description = "火属伤害提升，生命值降低";
        }

        public override void PutOnCallback(Adventurer teamMember, Item.Property property)
        {
            teamMember.attribute.health *= (1 - param02[property.level - 1]);
        }

        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            character.CommonCBParams["Property.AttackFire01"] = property.level.ToString();
            character.BeforeDamageFun_1 += DamageAdjust;
        }

        private void DamageAdjust(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref DamageType amountType, bool isTarget)
        {
            if (isTarget)
            {
                return;
            }
            // Same pattern as ItemProperty07, but for Fire damage and under its own key.
            if (amountType == DamageType.Fire && caster.CommonCBParams.ContainsKey("Property.AttackFire01"))
            {
                int level = int.Parse(caster.CommonCBParams["Property.AttackFire01"]);
                amount = amount * (param01[level - 1] + 1);
            }
        }
    }

    /// <summary>
    /// 增强寒冷攻击
    /// </summary>
    public class ItemProperty10 : ItemPropertyBase
    {
        private float[] param01 = { 0.1f, 0.2f, 0.3f, 0.5f };
        private float[] param02 = { 0.05f, 0.1f, 0.15f, 0.2f };

        public ItemProperty10()
        {
            key = ItemPropertyEnum.AttackWater01;
            name = "凛冽";
            description = "水属伤害提升，生命值降低";
        }

        public override void PutOnCallback(Adventurer teamMember, Item.Property property)
        {
            teamMember.attribute.health *= (1 - param02[property.level - 1]);
        }

        public override void BattleStartCallback(CharacterComponent character, Item.Property property)
        {
            character.CommonCBParams["Property.AttackWater01"] = property.level.ToString();
            character.BeforeDamageFun_1 += DamageAdjust;
        }

        private void DamageAdjust(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref DamageType amountType, bool isTarget)
        {
            if (isTarget)
            {
                return;
            }
            // Same pattern as ItemProperty07, but for Water damage and under its own key.
            if (amountType == DamageType.Water && caster.CommonCBParams.ContainsKey("Property.AttackWater01"))
            {
                int level = int.Parse(caster.CommonCBParams["Property.AttackWater01"]);
                amount = amount * (param01[level - 1] + 1);
            }
        }
    }
}

/*
 * Defines a Unity asset, created from the Config/Character menu, that holds a character's starting
 * data. It stores the id, name, base attributes, model prefab, colors and tip texts, plus two
 * level tables. GetAddAttrByLevel reads the table of attribute gains added per level.
 * GetActiveSkill reads the table of skills unlocked by level. JsonListTool<T> is a separate
 * generic serializable wrapper around a single list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// Serializable holder that gives a List&lt;T&gt; a named field, so the list can be stored as
    /// part of an object.
    /// </summary>
    [Serializable]
    public class JsonListTool<T>
    {
        public List<T> list;
    }

    //角色配表，用于角色创建时的数据初始化
    [CreateAssetMenu(menuName = "Config/Character")]
    [ExecuteInEditMode]
    public class ConfigCharacter : ScriptableObject
    {
        public int characterID;//角色id
        public string characterName;//角色名
        public CharacterComponent.Attribute baseAttrs;//基础属性
        //升级时加的属性
        public Adventurer.LevelupAttribute[] levelupAttributes;
        //升级时加的主动技能，只记录加技能的等级，技能描述由SkillBase程序管理
        public Adventurer.LevelupSkill[] levelupSkills;
        public GameObject modelPrefab;//显示的人物模型名称
        public Texture modelWord;//模型上显示的文字
        public Color modelMainColor;
        public Color modelWordColor;
        public string battleTip01;
        public string battleTip02;
        public void Init()
        {
        }

        //等级对应的属性增幅，按当前等级获取
        public List<AttributeElement> GetAddAttrByLevel(int level)
        {
            // Picks the entry with the highest startlevel that is not above level, whatever the
            // array order. Only a strictly greater startlevel replaces the current pick, so on
            // ties the earlier entry wins. For example, startlevels {5, 1, 10} with level 7 select
            // the entry at 5.
            int targetIndex = -1;
            for (int i = 0; i < levelupAttributes.Length; i++)
            {
                int startLevel = levelupAttributes[i].startlevel;
                //如果指定等级大于设置等级
                if (level >= startLevel)
                {
                    //如果之前没有记录过，直接记录
                    if (targetIndex == -1)
                    {
                        targetIndex = i;
                    }
                    else
                    {
                        //如果设置等级大于已经记录的等级，更新记录
                        if (startLevel > levelupAttributes[targetIndex].startlevel)
                        {
                            targetIndex = i;
                        }
                    }
                }
            }
            // A level below every startlevel returns null, not an empty list, so callers have to
            // handle null.
            if (targetIndex == -1)
            {
                return null;
            }
            // Returns the configured list object itself, so changes a caller makes to it go into
            // this asset's data.
            return levelupAttributes[targetIndex].addAtttibuteList;
        }
        //指定等级时，获得所有已解锁的技能
        public List<SkillData> GetActiveSkill(int curLevel)
        {
            // Results follow levelupSkills order; a level below every unlocklevel yields an empty
            // list.
            List<SkillData> list = new List<SkillData>();
            for (int i = 0; i < levelupSkills.Length; i++)
            {
                if (curLevel >= levelupSkills[i].unlocklevel)
                {
                    // Each unlocked skill is handed out as a new SkillData filled by Paste from
                    // the configured one, not as the configured object itself.
                    SkillData one = new SkillData();
                    one.Paste(levelupSkills[i].skillData);
                    list.Add(one);
                }
            }
            return list;
        }
    }
}

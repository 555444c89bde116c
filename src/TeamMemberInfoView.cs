/*
 * Shows the attributes and skills of either an adventurer or a monster. InitViewLogic caches the
 * children of rootAttrs as fixed rows and hides the skill template. SetTeamMember or SetMonster
 * clears the other subject, then UpdateInfo copies that subject's attribute and skillList into
 * fields and fills the rows and the pooled skill cells. OnClickSkill reads those cached fields to
 * fill the detail panel and to highlight the chosen cell. Each new subject hides the detail panel
 * and clears the highlight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class TeamMemberInfoView : MonoBehaviour
    {
        #region BTN
        public RectTransform rootAttrs;            //属性列表根节点
        public ScrollRect scrollSkill;             //技能滚动框
        public RectTransform tempSkill;            //技能滚动框模板
        public RectTransform rootSkillInfo;        //主动技能信息板根节点
        public Text textSkillTitle;                //技能名称
        public Text textSkillDes;                  //技能描述
        #endregion

        #region 变量
        List<Transform> attrsRectList;             //属性条目列表
        List<Transform> skillRectList;             //技能条目列表
        Adventurer curTeamMember;                  //当前的队员
        Monster curMonster;                        //当前的怪物
        /// <summary>
        /// Kept from the last UpdateInfo so that OnClickSkill describes skills with the same
        /// subject's numbers.
        /// </summary>
        CharacterComponent.Attribute attribute;    //当前显示的属性
        List<SkillData> skillList;                 //当前显示的技能
        float viewWidth;                           //界面宽度
        #endregion

        public void InitViewLogic()
        {
            InitData();
            FormatView();
        }

        void InitData()
        {
            attrsRectList=new List<Transform>();
            // rootAttrs needs at least ten children in this order: name, health, attack, speed,
            // heal, then the primary, water, fire, air and thunder resistances; UpdateInfo indexes
            // rows 0 to 9.
            for (int i = 0; i < rootAttrs.childCount; i++)
            {
                attrsRectList.Add(rootAttrs.GetChild(i));
            }
            skillRectList=new List<Transform>();
            viewWidth=GetComponent<RectTransform>().sizeDelta.x;
        }

        void FormatView()
        {
            tempSkill.gameObject.SetActive(false);
        }

        public void SetTeamMember(Adventurer member)
        {
            curMonster=null;
            curTeamMember=member;
            UpdateInfo();
            // -1 matches no cell, so every skill background goes back to white.
            UpdateSkillSelect(-1);
            rootSkillInfo.gameObject.SetActive(false);
        }

        public void SetMonster(Monster monster)
        {
            // UpdateInfo checks curTeamMember first, so it must be cleared here or the earlier
            // member would still be shown.
            curTeamMember=null;
            curMonster=monster;
            UpdateInfo();
            UpdateSkillSelect(-1);
            rootSkillInfo.gameObject.SetActive(false);
        }

        public void UpdateInfo()
        {
            // When both subjects are null, attribute and skillList keep the previous subject's
            // values.
            if(curTeamMember!=null)
            {
                attribute=curTeamMember.attribute;
                skillList=curTeamMember.skillList;
            }
            else if(curMonster!=null)
            {
                attribute=curMonster.attribute;
                skillList=curMonster.skillList;
            }
            Text textValue01 = attrsRectList[0].Find("textValue").GetComponent<Text>();
            if(curTeamMember!=null)
            {
                textValue01.text = curTeamMember.charName;
            }
            else if(curMonster!=null)
            {
                textValue01.text = curMonster.name;
            }
            attrsRectList[0].Find("textName").GetComponent<Text>().text = "角色";
            // Casting to int truncates toward zero, so 99.9 health shows as 99.
            attrsRectList[1].Find("textValue").GetComponent<Text>().text = ((int)attribute.maxHealth).ToString();
            attrsRectList[1].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.Health];
            attrsRectList[2].Find("textValue").GetComponent<Text>().text = ((int)attribute.attack).ToString();
            attrsRectList[2].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.Attack];
            attrsRectList[3].Find("textValue").GetComponent<Text>().text = ((int)attribute.speed).ToString();
            attrsRectList[3].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.Speed];
            attrsRectList[4].Find("textValue").GetComponent<Text>().text = ((int)attribute.heal).ToString();
            attrsRectList[4].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.Heal];
            attrsRectList[5].Find("textValue").GetComponent<Text>().text = ((int)attribute.primaryResistance).ToString();
            attrsRectList[5].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.PrimaryResistance];
            attrsRectList[6].Find("textValue").GetComponent<Text>().text = ((int)attribute.waterResistance).ToString();
            attrsRectList[6].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.WaterResistance];
            attrsRectList[7].Find("textValue").GetComponent<Text>().text = ((int)attribute.fireResistance).ToString();
            attrsRectList[7].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.FireResistance];
            attrsRectList[8].Find("textValue").GetComponent<Text>().text = ((int)attribute.airResistance).ToString();
            attrsRectList[8].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.AirResistance];
            attrsRectList[9].Find("textValue").GetComponent<Text>().text = ((int)attribute.thunderResistance).ToString();
            attrsRectList[9].Find("textName").GetComponent<Text>().text = AttributeElement.AttrWordDict[AttrEnum.ThunderResistance];
            
            //技能信息
            for (int i = 0; i < skillList.Count; i++)
            {
                // The skill's short name and icon colour come from the SkillBase that GetSkill
                // returns.
                SkillBase skill=skillList[i].GetSkill();
                if(i>=skillRectList.Count)
                {
                    // Cells are created only when this subject has more skills than any earlier
                    // one, and are reused after that.
                    skillRectList.Add(Instantiate<RectTransform>(tempSkill,scrollSkill.content));
                }
                skillRectList[i].gameObject.SetActive(true);
                
                skillRectList[i].Find("textSkillName").GetComponent<Text>().text=skill.GetShortName();
                skillRectList[i].Find("bg01").GetComponent<Image>().color=skill.GetIconColor();
                Button btnClick = skillRectList[i].Find("btnClick").GetComponent<Button>();
                // Copied because the lambda would otherwise capture the shared loop variable and
                // get its final value.
                int skillIndex=i;
                // A reused cell drops the listener of an earlier refresh before it gets this one.
                btnClick.onClick.RemoveAllListeners();
                btnClick.onClick.AddListener(()=>{OnClickSkill(skillIndex);});
            }
            //多余的隐藏
            if(skillRectList.Count>skillList.Count)
            {
                for (int i = skillList.Count; i < skillRectList.Count; i++)
                {
                    skillRectList[i].gameObject.SetActive(false);
                }
            }
               
        }

        public void OnClickSkill(int index)
        {
            SkillData skillData=skillList[index];
            textSkillTitle.text=skillData.GetName();
            // The description is built from the cached attribute, so its numbers are this
            // subject's.
            textSkillDes.text=skillData.GetActualNumberDescription(attribute);
            rootSkillInfo.gameObject.SetActive(true);
            UpdateSkillSelect(index);
        }

        /// <summary>
        /// Lights only the cell whose index equals selectIndex and resets every other cell,
        /// including hidden ones.
        /// </summary>
        public void UpdateSkillSelect(int selectIndex)
        {
            for (int i = 0; i < skillRectList.Count; i++)
            {
                Image imgBG02=skillRectList[i].Find("bg02").GetComponent<Image>();
                if(i==selectIndex)
                {
                    imgBG02.color=new Color32(229,229,189,255);
                }
                else
                {
                    imgBG02.color=new Color32(255,255,255,255);
                }
            }
        }
    }
}

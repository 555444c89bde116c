/*
 * Implements a single-target heal with a limited number of uses. The counts are stored as strings
 * in the skill data, under "leftTime" for uses remaining and "maxTime" for total uses. At battle
 * start the count and level are copied from the adventurer's matching skill data returned by
 * GetBestSkillData. Each cast heals and removes one use, IsReleasableThisRound blocks casting at
 * zero, and at battle end the remaining count is written back. AddParam raises the total when an
 * extra-uses entry is merged, and ResetExplorationState refills the remaining count from the
 * total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy{
    /// <summary>
    /// 太素九针单体治疗
    /// </summary>
    public class Skill09:SkillBase
    {
        //治疗数值计算参数
        float[] healParams01=new float[]{10,20,50,100};
        /// <summary>
        /// Indexed by level-1 with four entries, so valid levels are 1 to 4.
        /// </summary>
        float[] healParams02=new float[]{0.8f,1f,1.5f,2f};
        public Skill09(){
            key=SkillEnum.Skill09_Acupuncture;
            name="太素九针";
            commonDescription="消耗品,恢复单个队友的生命值";
            targetType=TargetTypeEnum.SinglePartner;
            actionStateKey="SkillRelease01";
        }
        public override string GetShortName()
        {
            return "九针";
        }

        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Thunder];
        }
        public override bool IsSkillTarget(SkillData skillData,CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget02(skillData,releaser,targetPos);
        }

        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            foreach(CharacterComponent target in targets){
                // Example: level 3 with caster heal 40 restores 50+1.5*40 = 110.
                BattleSystem.Instance.HealSettle(target,skillData,caster,GetHealValue(skillData.level,caster),HealType.health);
            }
            // One use is spent per cast, whatever the number of targets. A missing or non-numeric
            // "leftTime" makes int.Parse throw.
            int leftTime=int.Parse(skillData.paramDict["leftTime"]);
            leftTime-=1;
            skillData.paramDict["leftTime"]=leftTime.ToString();
            
        }
        /// <summary>
        /// 冒险结束后会根据本次冒险中使用的太素九针次数，增减当前背包中太素九针的数量
        /// </summary>
        /// <param name="skillData"></param>
        /// <param name="adventurer"></param>
        public override void BattleEndCallback(SkillData skillData,Adventurer adventurer){
            // Writes the remaining uses back onto the data returned by GetBestSkillData, so the
            // count carries over from battle to battle.
            SkillData data02=GetBestSkillData(key,adventurer);
            data02.paramDict["leftTime"]=skillData.paramDict["leftTime"];
        }
        //当角色上场时，设置本次冒险中太素九针的数量
        public override void BattleStartCallback(SkillData skillData,CharacterComponent releaser){
            // Without a rootTeamMember nothing is copied, and the skill keeps its own level and
            // "leftTime".
            if(releaser.rootTeamMember!=null){
                Adventurer adventurer=releaser.rootTeamMember;
                SkillData bestSkillData=GetBestSkillData(key,adventurer);
                skillData.level=bestSkillData.level;
                skillData.paramDict["leftTime"]=bestSkillData.paramDict["leftTime"];
            }
        }

        public override bool IsReleasableThisRound(SkillData skillData, CharacterComponent releaser)
        {
            // Zero or negative remaining uses make the skill unusable this round.
            return int.Parse(skillData.paramDict["leftTime"])>0;
        }
        
        public override string GetDescription(SkillData skillData)
        {
            // An extra-uses entry (level 0 or below) has no heal level to describe.
            if(skillData.level<=0){
                return GetEffectGradeDescription(skillData);
            }
            //apg中的物品可能需要设置剩余数量
            if(!skillData.paramDict.ContainsKey("leftTime")){
                // A missing "leftTime" is filled from "maxTime" before it is parsed. Building this
                // text therefore also changes the skill data.
                skillData.paramDict["leftTime"]=skillData.paramDict["maxTime"];
            }
            return string.Format("消耗一次使用次数，恢复单个队友的生命值\n恢复生命值{0}倍{1}+{2}\n剩余次数 {3}",healParams02[skillData.level-1],AttributeElement.AttrWordDict[AttrEnum.Heal],healParams01[skillData.level-1],int.Parse(skillData.paramDict["leftTime"]));
        }
        public override string GetEffectGradeName(SkillData skillData){
            if(skillData.level>0){
                return this.name+"等级+1";
            }

            // An extra-uses entry names how many uses it adds, read from "maxTime".
            if(skillData.paramDict.ContainsKey("maxTime")){
                int times=int.Parse(skillData.paramDict["maxTime"]);
                return string.Format("扎针次数+{0}",times);
            }else{
                 return this.name;
            }
               
        }
        //三级时，描述是增加的次数，但其他等级效果属性
        public override string GetEffectGradeDescription(SkillData skillData)
        {
            if(skillData.level>0){
                 return string.Format("消耗一次使用次数，恢复单个队友的生命值\n恢复生命值{0}倍{1}+{2}",healParams02[skillData.level-1],AttributeElement.AttrWordDict[AttrEnum.Heal],healParams01[skillData.level-1]);
            }else{
                if(skillData.paramDict.ContainsKey("maxTime")){
                    return string.Format("太素九针使用次数增加{0}",int.Parse(skillData.paramDict["maxTime"]));
                }

            }
            return commonDescription;
        }
         public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            // Applies the same fill-in as GetDescription, so "leftTime" exists before it is
            // parsed.
            if(!skillData.paramDict.ContainsKey("leftTime")){
                skillData.paramDict["leftTime"]=skillData.paramDict["maxTime"];
            }
            int level=skillData.level;
            return string.Format("消耗一次使用次数，恢复单个队友的生命值{0}\n剩余次数 {1}",(int)( healParams01[level-1]+healParams02[level-1]*attribute.heal),int.Parse(skillData.paramDict["leftTime"]));
        }
        //角色升级时
        public override void AddParam(SkillData skillData, SkillData inputSkillData)
        {
            // Only an entry below level 1 that carries "maxTime" adds uses. Any other entry goes
            // to base.AddParam.
            if(inputSkillData.level<1&&inputSkillData.paramDict.ContainsKey("maxTime")){
                if(skillData.paramDict.ContainsKey("maxTime")){
                    // The counts are summed as floats and stored with ToString, so "3" plus "2"
                    // gives "5", which later int.Parse calls read.
                    float time=float.Parse( skillData.paramDict["maxTime"])+float.Parse(inputSkillData.paramDict["maxTime"]);
                    skillData.paramDict["maxTime"]=time.ToString();
                }else{
                    skillData.paramDict["maxTime"]=inputSkillData.paramDict["maxTime"];
                }
                // Merging extra uses also refills the remaining count to the new total.
                skillData.paramDict["leftTime"]=skillData.paramDict["maxTime"];
            }else{
                 base.AddParam(skillData,inputSkillData);
            }
           
        }
        /// <summary>
        /// 战棋中显示太素九针的剩余数量
        /// </summary>
        /// <param name="skillData"></param>
        /// <returns></returns>
        public override string GetIconNumberWord(SkillData skillData)
        {
            // Shows the raw "leftTime" text, so the key must exist.
            return skillData.paramDict["leftTime"];
        }

        public override void ResetExplorationState(SkillData skillData,Adventurer adventurer)
        {
            // Refills the remaining uses to the total, so "maxTime" must exist.
            skillData.paramDict["leftTime"]=skillData.paramDict["maxTime"];
        }

        private float GetHealValue(int level,CharacterComponent character){
            return healParams01[level-1]+healParams02[level-1]*character.attribute.heal;
        }

        public override CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            foreach(CharacterComponent c in releaser.battleData.GetPartnerGroup(releaser)){
                // Returns the first partner at half health or less, otherwise null.
                if((c.attribute.health/c.attribute.maxHealth)<=0.5){
                    return c;
                }
            }
            return null;
        }

        public override bool IsSuitableTarget(SkillData skillData, CharacterComponent releaser, CharacterComponent partner)
        {
                // The threshold here is 0.7, against 0.5 in GetSuitableTarget.
                if((partner.attribute.health/partner.attribute.maxHealth)<=0.7){
                           return true;
                }
            return false;
        }
    }
}

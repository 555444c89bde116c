/*
 * Implements a group heal that restores health and adds a shield to the caster's side.
 * GetAOEPosList covers the cell of every member of the caster's group list. SkillCalculate then
 * settles two heals per target through BattleSystem, one for health and one for the shield. Both
 * amounts are a flat per-level value plus a per-level factor times the caster's heal attribute,
 * and the description methods use the same tables. The AI part picks a target from the health
 * ratios of the partner group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy{
    /// <summary>
    /// 春泥护花-治疗+上盾技能
    /// </summary>
    public class Skill08:SkillBase
    {
        //治疗数值计算参数
        float[] healParams01=new float[]{10,20,50};
        /// <summary>
        /// These tables and the shield pair are indexed by level-1 and hold three entries, so valid
        /// levels are 1 to 3.
        /// </summary>
        float[] healParams02=new float[]{0.2f,0.3f,0.5f};

        float[] sheildParams01=new float[]{5,15,30};
        float[] sheildParams02=new float[]{0.1f,0.15f,0.20f};
        public Skill08(){
            key=SkillEnum.Skill08_SpringMud;
            name="春泥护花";
            commonDescription="全体队友恢复生命以及增加护盾";
            targetType=TargetTypeEnum.MultiPartner;
            actionStateKey="SkillRelease01";
        }

         public override bool IsSkillTarget(SkillData skillData,CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget04(skillData,releaser,targetPos);
        }

         public override List<Vector2Int> GetAOEPosList(SkillData skillData,CharacterComponent releaser,Vector2Int targetPos){
            List<Vector2Int> deltList=new List<Vector2Int>();
            //全部友军按位置添加
            if(releaser.group==0){
                foreach(CharacterComponent c in releaser.battleData.groupA){
                    deltList.Add(c.GetSelfLogicPos());
                }
            }else{
                foreach(CharacterComponent c in releaser.battleData.groupB){
                    deltList.Add(c.GetSelfLogicPos());
                }
            }

            return deltList;
        }

        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
                foreach(CharacterComponent target in targets){
                    // Amounts come from the caster, not the target. For example, level 2 with heal
                    // 100 gives every target 20+0.3*100 = 50 health and 15+0.15*100 = 30 shield.
                    BattleSystem.Instance.HealSettle(target,skillData,caster,GetHealValue(skillData.level,caster),HealType.health);
                    BattleSystem.Instance.HealSettle(target,skillData,caster,GetSheildValue(skillData.level,caster),HealType.sheild);
                }
        }
        public override string GetEffectGradeName(SkillData skillData){
                   return this.name+"等级+1";
        }
        
        public override string GetDescription(SkillData skillData)
        {
            // Levels of 0 or below have no table entry, so only commonDescription is returned for
            // them.
            if(skillData.level>0){
                 return commonDescription+string.Format("\n恢复生命值{0}倍{1}+{2}\n增加护盾值{3}倍{4}+{5}",
                 healParams02[skillData.level-1],AttributeElement.AttrWordDict[AttrEnum.Heal],healParams01[skillData.level-1],
                 sheildParams02[skillData.level-1],AttributeElement.AttrWordDict[AttrEnum.Heal],sheildParams01[skillData.level-1]
                 );
            }else{
                 return commonDescription;
            }
           
        }
        public override string GetEffectGradeDescription(SkillData skillData)
        {
            return commonDescription;
        }

        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Air];
        }

        public override string GetShortName()
        {
            return "春泥";
        }
         public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            int level=skillData.level;
            // Uses the same formulas as GetHealValue and GetSheildValue, truncated by the int cast
            // for display.
            return string.Format("全体队友恢复生命{0}以及增加护盾{1}",(int)( healParams01[level-1]+healParams02[level-1]*attribute.heal),(int)(sheildParams01[level-1]+sheildParams02[level-1]*attribute.heal)); 
        }

        private float GetHealValue(int level,CharacterComponent character){
            return healParams01[level-1]+healParams02[level-1]*character.attribute.heal;
        }
        private float GetSheildValue(int level,CharacterComponent character){
            return sheildParams01[level-1]+sheildParams02[level-1]*character.attribute.heal;;
        }

        public override CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            //队友血量不超过50%或者全体损失血量比例之和超过60%
            float tempAddedRate=0;
            // Returns the first partner at half health or less. Otherwise it adds up every
            // partner's missing fraction, which is 1 minus rate.
            foreach(CharacterComponent c in releaser.battleData.GetPartnerGroup(releaser)){
                float rate=c.attribute.health/c.attribute.maxHealth;
                if(rate<=0.5){
                    return c;
                }
                tempAddedRate+=1-rate;
            }
            // Example: rates 0.8, 0.75 and 0.8 give missing fractions that add to 0.65, which is
            // above 0.6, so the caster is returned as the target for the group heal.
            if(tempAddedRate>0.6){
                //添加自己做目标
                return releaser;
            }
            return null;
        }

        public override bool IsSuitableTarget(SkillData skillData, CharacterComponent releaser, CharacterComponent partner)
        {
                // The threshold here is 0.7, looser than the 0.5 used by GetSuitableTarget.
                if((partner.attribute.health/partner.attribute.maxHealth)<=0.7){
                           return true;
                }
            return false;
        }
    }
}

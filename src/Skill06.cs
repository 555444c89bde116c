/*
 * Builds a speed buff. Each cast creates one Buff04_FlashLighting buff, fills its parameters from
 * the per-level tables, the fixed round count and the caster's attack, and adds it to each target.
 * The "hasThunderDamage" key in the skill data decides whether the buff is told to add thunder
 * damage and which description text is shown. The AI side recommends the caster only when it lacks
 * this buff and some enemy is weak to thunder, and then always aims at the caster's own cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy{
    /// <summary>
    /// 闪身-加速回合制
    /// </summary>
    public class Skill06:SkillBase
    {
        /// <summary>
        /// Both tables are indexed by level-1 and hold four entries, so valid levels are 1 to 4.
        /// </summary>
        float[] thunderTransRate=new float[]{0.4f,0.6f,0.8f,1f};
        float[] speedTransRate=new float[]{1.2f,1.3f,1.4f,1.5f};
        //持续回合
        int leftRound=3;

        public Skill06(){
            key=SkillEnum.Skill06_FlashLighting;
            name="闪身雷";
            commonDescription="提高自身的速度";
            targetType=TargetTypeEnum.SinglePartner;
            actionStateKey="SkillRelease01";
        }
        public override bool IsSkillTarget(SkillData skillData,CharacterComponent releaser,Vector2Int targetPos){
            return IsSkillTarget05(skillData,releaser,targetPos);
        }

        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            // A single buff instance is created per cast and passed to AddBuff for every target.
            BuffBase buff=BuffBase.CreateBuff(BuffEnum.Buff04_FlashLighting);
            Dictionary<string,string> param=new Dictionary<string, string>();
            param["leftRound"]=leftRound.ToString();
            // Stored as text, since bool.ToString gives "True" or "False".
            param["hasThunderDamage"]=skillData.paramDict.ContainsKey("hasThunderDamage").ToString();
            param["speedChangeRate"]=speedTransRate[skillData.level-1].ToString();
            // Thunder damage is fixed at cast time from the caster's attack. For example, level 2
            // with attack 50 stores 0.6*50 = 30.
            param["thunderDamage"]=(thunderTransRate[skillData.level-1]*caster.attribute.attack).ToString();
            buff.SetParam(param);
            foreach(CharacterComponent c in targets){
                c.AddBuff(buff);
            }
            
        }

        public override string GetShortName()
        {
            return "闪身";
        }

        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Thunder];
        }

        public override string GetDescription(SkillData skillData)
        {
            int level=skillData.level;
            if(skillData.paramDict.ContainsKey("hasThunderDamage")){
                // Shows the thunder rate itself, while GetActualNumberDescription shows the rate
                // times attack, truncated by the int cast.
                return string.Format("速度提升至{0}倍,持续{1}回合;普通攻击附带{2}倍雷属伤害",speedTransRate[level-1],leftRound,thunderTransRate[level-1]);
            }else{
                return string.Format("速度提升至{0}倍,持续{1}回合",speedTransRate[level-1],leftRound);

            }
        }
        public override string GetEffectGradeName(SkillData skillData)
        {
            // Levels of 0 or below mark an effect-grade entry. Only that case shows the thunder
            // enchant name.
            if(skillData.level<=0){

                if(skillData.paramDict.ContainsKey("hasThunderDamage")){
                    return "闪身雷+雷附魔";
                }
                return this.name;
            }else{
                return this.name+"等级+1";;
            }
        }
        public override string GetEffectGradeDescription(SkillData skillData)
        {   if(skillData.level<=0){
                if(skillData.paramDict.ContainsKey("hasThunderDamage")){
                    return "普通攻击附带雷属伤害";
                }
            }
            return this.commonDescription;
        }
        public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            int level=skillData.level;
            float attack=attribute.attack;
            if(skillData.paramDict.ContainsKey("hasThunderDamage")){
                return string.Format("速度提升至{0}倍,持续{1}回合;普通攻击附带{2}雷属伤害",speedTransRate[level-1],leftRound,(int)(thunderTransRate[level-1]*attack));
            }else{
                return string.Format("速度提升至{0}倍,持续{1}回合",speedTransRate[level-1],leftRound);

            }
        }

        public override CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            //如果能使用，则推荐自己
            //如果已经获得
            foreach(BuffBase buff in releaser.buffList){
                if(buff.key==BuffEnum.Buff04_FlashLighting){
                    return null;
                }
            }

           // The caster is returned as soon as one enemy has a thunder resistance of -30 or lower,
           // or one strictly below its four other resistances.
           foreach(CharacterComponent enemy in releaser.battleData.GetEnemyGroup(releaser)){
                if(enemy.attribute.thunderResistance<=-30f){
                    return releaser;
                }
                if(enemy.attribute.thunderResistance<enemy.attribute.primaryResistance&&
                enemy.attribute.thunderResistance<enemy.attribute.fireResistance&&
                enemy.attribute.thunderResistance<enemy.attribute.waterResistance&&
                enemy.attribute.thunderResistance<enemy.attribute.airResistance){
                    return releaser;
                }
            }
            return null;
        }

        //闪身AI在选择确定对象后直接选择自己使用
        public override Vector2Int AISelectTarget(SkillData skillData, CharacterComponent releaser)
        {
            
            // Ignores the board and always picks the caster's own cell.
            return releaser.GetSelfLogicPos();
        }
    }
}

/*
 * Defines a multi-target wind skill that hits a block of board cells around the chosen position
 * and can spread certain debuffs among everyone hit. GetAOEPosList turns a target cell into the
 * board cells of a six-cell block, and the direction of that block depends on the caster's group.
 * AISelectTarget reuses GetAOEPosList together with IsSkillTarget to score every board cell by how
 * many enemies it would hit. SkillCalculate scales the caster's attack by the level rate and
 * settles the damage. When the skill data carries the "Diffuse" key, it also gathers the Burn and
 * Freeze buffs of the targets and hands all of them to every target. The description methods read
 * the same rate table, so the numbers shown match the damage dealt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Alchemy{
    /// <summary>
    /// 风卷残云-群体攻击技能
    /// </summary>
    public class Skill05:SkillBase
    {
        //伤害倍率
        float[] damageRate;
        //攻击范围
        List<Vector2Int> deltTargetPos01;
        /// <summary>
        /// Row offsets for the other groups: the target cell, its two side cells, and the three cells
        /// one row down (y-1).
        /// </summary>
        List<Vector2Int> deltTargetPos02;

        /// <summary>
        /// 风卷扩散可以扩散的BUFF类型
        /// </summary>
        Dictionary<BuffEnum,bool> targetBuffType;

        public Skill05(){
            key=SkillEnum.Skill05_Cumulonimbus;
            name="风卷残云";
            commonDescription="造成风属性伤害";
            targetType=TargetTypeEnum.MultiEnemy;
            actionStateKey="SkillRelease01";

            // Indexed by level-1, so valid levels are 1 to 5. Level 3 gives rate 1.0, and level 0
            // would index out of range.
            damageRate=new float[]{
                0.6f,
                0.8f,
                1.0f,
                1.2f,
                1.4f
            };
            // Offsets used when the caster is in group 0: the target cell, its two side cells, and
            // the three cells one row up (y+1).
            deltTargetPos01=new List<Vector2Int>(){
                new Vector2Int(0,0),
                new Vector2Int(1,0),
                new Vector2Int(-1,0),
                new Vector2Int(0,1),
                new Vector2Int(1,1),
                new Vector2Int(-1,1),
            };
            deltTargetPos02=new List<Vector2Int>(){
                new Vector2Int(0,0),
                new Vector2Int(1,0),
                new Vector2Int(-1,0),
                new Vector2Int(0,-1),
                new Vector2Int(1,-1),
                new Vector2Int(-1,-1),
            };

            // Only the keys are read. A buff type not listed here is never collected for
            // spreading.
            targetBuffType=new Dictionary<BuffEnum, bool>(){
                {BuffEnum.Buff02_Burn,true},
                {BuffEnum.Buff03_Freeze,true}
            };

        }

        public override bool IsSkillTarget(SkillData skillData,CharacterComponent releaser, Vector2Int targetPos)
        {
            return IsSkillTarget03(skillData,releaser,targetPos);
        }
        //返回技能AOE范围格子
        public override List<Vector2Int> GetAOEPosList(SkillData skillData,CharacterComponent releaser,Vector2Int targetPos){
            List<Vector2Int> deltList=new List<Vector2Int>();
            // Example: target (4,3) for group 0 gives the candidates (4,3), (5,3), (3,3), (4,4),
            // (5,4) and (3,4). Only cells that are keys of mapCharaterDict are kept, so positions
            // off the board drop out, while a key whose value is null still stays in.
            if(releaser.group==0){
            foreach(Vector2Int v in deltTargetPos01){
                if(releaser.battleData.mapCharaterDict.ContainsKey(targetPos+v)){
                    deltList.Add(targetPos+v);
                }
            }
            }else{
                 foreach(Vector2Int v in deltTargetPos02){
                if(releaser.battleData.mapCharaterDict.ContainsKey(targetPos+v)){
                    deltList.Add(targetPos+v);
                }
            }
            }

            return deltList;
        }

        //风卷技能附加伤害方式
        public override void SkillCalculate(List<CharacterComponent> targets, SkillData skillData, CharacterComponent caster, Vector2Int targetPos)
        {
            // The rate is applied once here. Each target is settled with its share after protect
            // links, and a share of zero or less is not settled at all.
            float attack=caster.attribute.attack*damageRate[skillData.level-1];
            Dictionary<CharacterComponent,float> damageDict=GetDamageDict01(targets,attack);
            //风卷扩散
            List<CharacterComponent> diffuseTargets=new List<CharacterComponent>();
            Dictionary<BuffEnum,List<BuffBase>> diffuseBuffList=new Dictionary<BuffEnum, List<BuffBase>>();
            // The Diffuse check runs for every key, including those whose share is zero or less. A
            // target that took no damage therefore still joins the spread and still gives up its
            // buffs.
            foreach(CharacterComponent c in damageDict.Keys){
                if(damageDict[c]>0){
                    BattleSystem.Instance.DamageSettle(c,skillData,caster,damageDict[c],DamageType.Air);
                }
                //风卷扩散
                if(skillData.paramDict.ContainsKey("Diffuse")){
                    diffuseTargets.Add(c);
                    if(c.buffList.Count>0){
                        // Buffs are grouped by type in diffuseBuffList, so entries of one type
                        // taken from several targets end up in one list.
                        foreach(BuffBase buff in c.buffList){
                            if(targetBuffType.ContainsKey(buff.key)){
                                if(diffuseBuffList.ContainsKey(buff.key)){
                                    diffuseBuffList[buff.key].Add(buff);
                                }else{
                                    diffuseBuffList[buff.key]=new List<BuffBase>();
                                    diffuseBuffList[buff.key].Add(buff);
                                }
                            }
                        }
                    }
                }
            }
            // Every collected buff goes to every target in diffuseTargets, including the target it
            // was gathered from. With two hit targets and one of them burning, both receive that
            // burn buff through AddBuff. targetBuffType always holds the two entries set in the
            // constructor, so only diffuseTargets decides whether this block runs.
            if(diffuseTargets.Count>0&&targetBuffType.Count>0){
                foreach(CharacterComponent c in diffuseTargets){
                    foreach(List<BuffBase> buffList in diffuseBuffList.Values){
                        foreach(BuffBase buff in buffList){
                            c.AddBuff(buff);
                        }
                    }
                }
            }

        }

        public override string GetShortName()
        {
            return "风卷";
        }

        public override string GetSkillDataName(SkillData skillData){
            return "风卷残云"+AlchemySystem.numberTranDict02[skillData.level];
        }

        public override string GetDescription(SkillData skillData)
        {
            int level=skillData.level;
            // The plain rate is shown here, while GetActualNumberDescription shows the rate
            // multiplied by an attack value.
            if(skillData.paramDict.ContainsKey("Diffuse")){
                 return string.Format("对多个目标造成{0}倍伤害,附带扩散效果;扩散:会将命中目标身上的部分水火BUFF扩散至其他目标",damageRate[level-1]); 
            }else{
                return string.Format("对多个目标造成{0}倍伤害",damageRate[level-1]); 
            }
            
        }
        public override string GetEffectGradeName(SkillData skillData)
        {
            // Levels of 0 or below mark an effect-grade entry, which shows the effect name. Any
            // other level shows the name with "等级+1".
            if(skillData.level<=0){
                 if(skillData.paramDict.ContainsKey("Diffuse")){
                    return "风卷残云+扩散"; 
                }
                return this.name;
            }else{
                return this.name+"等级+1";
            }
            
        }

        public override string GetEffectGradeDescription(SkillData skillData)
        {  if(skillData.level<=0){
                if(skillData.paramDict.ContainsKey("Diffuse")){
                    return "扩散效果:可以将命中的敌人身上部分冰火Debuff扩散至全部命中的敌人"; 
                }
            }
            return this.commonDescription;
        }
        public override string GetActualNumberDescription(SkillData skillData, CharacterComponent.Attribute attribute)
        {
            string str;
            int level=skillData.level;
            float attack=attribute.attack;
            if(skillData.paramDict.ContainsKey("Diffuse")){
                 // Rate times attack is truncated by the int cast. For example, level 2 with
                 // attack 55 shows 0.8*55 = 44.
                 str=string.Format("对多个目标造成{0}伤害,附带扩散效果;扩散:会将命中目标身上的部分水火BUFF扩散至其他目标",(int)(damageRate[level-1]*attack)); 
            }else{
                 str=string.Format("对多个目标造成{0}伤害",(int)(damageRate[level-1]*attack)); 

            }
            return str;
        }
        public override Color GetIconColor()
        {
            return ColorDict01[Item.ElementEnum.Air];
        }

        /// <summary>
        /// Returns the first enemy, in GetEnemyGroup order, whose air resistance is at most -30 or
        /// strictly below all four of its other resistances. A tie with any other resistance does
        /// not count, and null means no enemy qualifies.
        /// </summary>
        public override CharacterComponent GetSuitableTarget(SkillData skillData, CharacterComponent releaser)
        {
            foreach(CharacterComponent enemy in releaser.battleData.GetEnemyGroup(releaser)){
                if(enemy.attribute.airResistance<=-30f){
                    return enemy;
                }
                if(enemy.attribute.airResistance<enemy.attribute.primaryResistance&&
                enemy.attribute.airResistance<enemy.attribute.fireResistance&&
                enemy.attribute.airResistance<enemy.attribute.waterResistance&&
                enemy.attribute.airResistance<enemy.attribute.thunderResistance){
                    return enemy;
                }
            }
            return null;
        }

        public override bool IsSuitableTarget(SkillData skillData, CharacterComponent releaser, CharacterComponent enermy)
        {
                // Applies the same test as GetSuitableTarget to one given enemy.
                if(enermy.attribute.airResistance<=-30f){
                    return true;
                }
                if(enermy.attribute.airResistance<enermy.attribute.primaryResistance&&
                enermy.attribute.airResistance<enermy.attribute.fireResistance&&
                enermy.attribute.airResistance<enermy.attribute.waterResistance&&
                enermy.attribute.airResistance<enermy.attribute.thunderResistance){
                    return true;
                }
            return false;
        }

        public override Vector2Int AISelectTarget(SkillData skillData, CharacterComponent releaser){
            //找伤害最大的位置
            var mapCharaterDict=releaser.battleData.mapCharaterDict;
            // Fallback cell returned when no candidate covers at least one enemy. It depends only
            // on the caster's group.
            Vector2Int bestPos=releaser.group==1?new Vector2Int(3,3):new Vector2Int(4,3);
            int bestValue=0;
            foreach(Vector2Int v in mapCharaterDict.Keys){
                // Each cell that IsSkillTarget accepts is scored by how many of its AOE cells hold
                // a character of another group.
                if(IsSkillTarget(skillData,releaser,v)){
                    List<Vector2Int> AOEPosList=GetAOEPosList(skillData,releaser,v);
                    int tempDam=0;
                    foreach(Vector2Int v2 in AOEPosList){
                        if(mapCharaterDict[v2]!=null &&mapCharaterDict[v2].group!=releaser.group){
                            tempDam++;
                        }
                    }
                    // The strict comparison keeps the first cell that reaches the best count in
                    // dictionary enumeration order. A count of zero never beats the starting
                    // bestValue.
                    if(tempDam>bestValue){
                        bestPos=v;
                        bestValue=tempDam;
                    }
                }
                
            }

            return bestPos;

        }
    }
}

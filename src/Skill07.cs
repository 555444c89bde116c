/*
 * Implements a passive guard. At battle start the holder creates protect links through
 * BattleSystem to whoever stands in the three cells one row below it (y-1), with a transfer rate
 * taken from the skill level. Death removes the links for the cells under the holder's current
 * position, and rebirth creates them again, so the links follow the holder's life state.
 */
using UnityEngine;
namespace Alchemy{
    /// <summary>
    /// 连环技能
    /// </summary>
    public class Skill07:SkillBase
    {
        Vector2Int[] deltPos=new Vector2Int[]{
            new Vector2Int(-1,-1),
            new Vector2Int(0,-1),
            new Vector2Int(1,-1)
        };

        /// <summary>
        /// Indexed by level-1: level 1 passes 1 and level 3 passes 0.8 to
        /// BattleSystem.AddProtectLink. Levels above 3 are out of range.
        /// </summary>
        float[] transRateConfig=new float[]{
            1f,
            0.9f,
            0.8f
        };
        public Skill07(){
            //连环
            key=SkillEnum.Skill07_GuardOne;
            name="连环";
            commonDescription="守护身后三格队友，转移他们的伤害至自己身上";
            passiveSkill=true;
        }

        public override void BattleStartCallback(SkillData skillData,CharacterComponent releaser)
        {
            AddProtectLink(skillData,releaser);
            // Subscribed on each battle start. The handler ignores its parameters and only removes
            // the links.
            releaser.onDeadFun+=(CharacterComponent a,CharacterComponent b,ref bool b1,ref bool b2)=>{
                DeltProtectLink(releaser);
            };
            releaser.onRebirthFun+=()=>{
                AddProtectLink(skillData,releaser);
            };
           
        }

        /// <summary>
        /// 添加保护guarder对象的能力
        /// </summary>
        /// <param name="skillData"></param>
        /// <param name="releaser"></param>
        private void AddProtectLink(SkillData skillData, CharacterComponent releaser)
        {
            foreach(Vector2Int v in deltPos){
                Vector2Int pos=releaser.GetSelfLogicPos()+v;
                var mapCharaterDict=releaser.battleData.mapCharaterDict;

                // Cells off the board or without a character are skipped, so a holder on the edge
                // links to fewer than three characters.
                if(mapCharaterDict.ContainsKey(pos)&&mapCharaterDict[pos]!=null){
                    CharacterComponent guarder=mapCharaterDict[pos];
                    BattleSystem.Instance.AddProtectLink(releaser,guarder,transRateConfig[skillData.level-1],1);
                }
            }
        }


        /// <summary>
        /// 取消保护guarder对象的能力
        /// </summary>
        /// <param name="releaser"></param>
        private void DeltProtectLink(CharacterComponent releaser)
        {
            foreach(Vector2Int v in deltPos){
                // Positions are recomputed at call time, so only the characters in those cells at
                // that moment are unlinked.
                Vector2Int pos=releaser.GetSelfLogicPos()+v;
                var mapCharaterDict=releaser.battleData.mapCharaterDict;
                if(mapCharaterDict.ContainsKey(pos)&&mapCharaterDict[pos]!=null){
                    CharacterComponent guarder=mapCharaterDict[pos];
                    BattleSystem.Instance.DeltProtectLink(releaser,guarder);
                }
            }
        }


        //返回技能名称的缩写
        public override string GetShortName()
        {
            return "连环";
        }

        public override UnityEngine.Color GetIconColor()
        {
            // Uses a fixed opaque color instead of an entry of ColorDict01.
            return new Color32(67,67,67,255);
        }
    }
}

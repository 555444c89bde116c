/*
 * Holds one combatant's battle state and routes battle events to it. A battle-start method copies
 * a team member or monster template into base and live attributes and skills, binds the scene
 * entity and registers it with the action-state watcher. During battle, buffs and skills receive
 * round callbacks, attribute adjusters rebuild the live stats from the base copy, and damage and
 * healing change live health and shield. Releasing a skill takes two steps: SetReleasingSkillData
 * stores and logs the target, then SkillCalculate runs the skill on what was stored. For team
 * members, BattleEndCallback writes the remaining health back to the source record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    [Serializable]
    public class CharacterComponent : BaseComponent
    {
        public string charName;
        public string battleTip01;
        public string battleTip02;

        /// <summary>
        /// Every added skill lands in skillList; only those whose IsSkillReleasable returns true
        /// are also put in releasableSkillList.
        /// </summary>
        public List<SkillData> skillList;
        public List<SkillData> releasableSkillList;

        public List<BuffBase> buffList;
        public Dictionary<string, string> CommonCBParams;

        /// <summary>
        /// Base stats before any adjuster runs; attribute is the live set rebuilt from it by
        /// AdjustAttribute, and only health and shield survive those rebuilds.
        /// </summary>
        public Attribute oriAttribute;
        public Attribute attribute;
        
        /// <summary>
        /// The damage and heal callbacks take the amount and its type by ref, so each handler in a
        /// multicast chain sees, and may change, the value left by the handlers before it.
        /// </summary>
        public SkillDamageCallback BeforeDamageFun_1;
        public SkillDamageCallback BeforeDamageFun_2;
        public SkillDamageCallback AfterDamageFun;

        public SkillHealCallback BeforeHealFun_1;
        public SkillHealCallback BeforeHealFun_2;
        public SkillHealCallback AfterHealFun;
        
        public AttributeAdjustFun AttributeAdjustFun_1;
        public AttributeAdjustFun AttributeAdjustFun_2;
        public SkillCheckFun CanBeSelectFun;
        
        public OnDeadFun onDeadFun;
        public Action onRebirthFun;
        public CheckFun CheckActionableFun;
        
        public bool isDead;
        public bool moveOut;

        public int group;
        private Entity entity;
        public Adventurer rootTeamMember;
        public BattleSystem.BattleData battleData;
        public Monster rootMonster;
        private Vector2Int selfLogicPos;

        private Vector2Int curTargetPos;
        private SkillData curSkillData;
        
        public CharacterComponent Protectee;
        public Vector3 DeltProtectPos;

        /// <summary>
        /// Targets chosen by the last SetReleasingSkillData call and consumed by SkillCalculate.
        /// </summary>
        [NonSerialized] private List<CharacterComponent> curTargets;
        /// <summary>
        /// Append-only log with one entry per SetReleasingSkillData call.
        /// </summary>
        private List<SkillRecordElement> skillRecord;
        
        public List<SkillRecordElement> SkillRecord => skillRecord;

        public class SkillRecordElement
        {
            public SkillData skillData;
            public Vector2Int targetPos;
            public List<CharacterComponent> targets;
            /// <summary>
            /// Zero-based position of this entry in the owner's record, read before the entry is
            /// appended, so the third release gets 2.
            /// </summary>
            public int index;
            public Dictionary<string, string> paramDict;
            public SkillRecordElement(SkillData skillData, Vector2Int targetPos, List<CharacterComponent> targets
                , int index)
            {
                this.skillData = skillData;
                this.targetPos = targetPos;
                this.targets = targets;
                this.index = index;
                paramDict = new Dictionary<string, string>();
            }

        }

        public delegate void AttributeAdjustFun(CharacterComponent character, Attribute attribute);
        public delegate void SkillDamageCallback(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount, ref DamageType amountType, bool isTarget);
        public delegate void SkillHealCallback(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref float amount,ref HealType amountType, bool isTarget);
        public delegate void SkillCheckFun(SkillData skillData, CharacterComponent target, CharacterComponent caster, ref bool resBool);
        /// <summary>
        /// moveOut and isDead are passed by ref so handlers can change the outcome of a death.
        /// </summary>
        public delegate void OnDeadFun(CharacterComponent character, CharacterComponent characterInAction, ref bool moveOut,ref bool isDead);
        /// <summary>
        /// Each handler may change res; CommonRunableCheck only ever sets it to false and never
        /// back to true.
        /// </summary>
        public delegate void CheckFun(CharacterComponent character, ref bool res);


        //========Init======================
        public override void Init()
        {
            // Resets the damage callbacks and allocates fresh collections, so Init must run before
            // AddSkill, AddBuff or either battle-start method, which all write into them.
            base.Init();
            BeforeDamageFun_1 = null;
            BeforeDamageFun_2 = null;
            AfterDamageFun = null;
        
            attribute = new Attribute();
            oriAttribute = new Attribute();

            skillList = new List<SkillData>();
            skillRecord = new List<SkillRecordElement>();

            buffList = new List<BuffBase>();
            releasableSkillList = new List<SkillData>();
            // += adds the dead check to whatever is already subscribed instead of replacing it.
            CheckActionableFun += CommonRunableCheck;
            CommonCBParams = new Dictionary<string, string>();
        }

        public void InitEntity(Entity entity)
        {
            this.entity = entity;
            // The mouse hooks look up a child of the entity, so they are wired only after the
            // entity is stored.
            InitColliderEvent();
        }

        public Entity GetEntity()
        {
            return entity;
        }
    
        //============Start=================
        public void FromTeamMemberBattleStart(Adventurer teamMember, Entity entity, 
            Vector2Int selfPos, int groupIndex, BattleSystem.BattleData inputData)
        {
            battleData = inputData;
            // The Dictionary indexer throws KeyNotFoundException when the member's characterID has
            // no config entry.
            ConfigCharacter cfg = ExplorationSystem.Instance.characterConfigDict[teamMember.characterID];
            charName = teamMember.charName;
            group = groupIndex;
            // The member's own Attribute object becomes the base without a copy, so the health
            // written in BattleEndCallback lands straight in the member's record; attribute is a
            // separate clone, so live changes stay local until then.
            oriAttribute = teamMember.attribute;
            attribute = oriAttribute.Clone();
            for (int i = 0; i < teamMember.skillList.Count; i++)
            {
                // Team member skills are added as the same objects, whereas the monster path below
                // clones each one.
                AddSkill(teamMember.skillList[i]);
            }
            battleTip01 = cfg.battleTip01;
            battleTip02 = cfg.battleTip02;
            InitEntity(entity);
            SetSelfPos(selfPos);
            SetModelType(cfg.modelWord, cfg.modelMainColor, cfg.modelWordColor);
            rootTeamMember = teamMember;
            ActionStateSystem.instance.AddWatchEntity(entity);
        }

        public void FromMonsterBattleStart(Monster monster, Entity entity,
            Vector2Int selfPos, int groupIndex, BattleSystem.BattleData inputData)
        {
            charName = monster.name;
            group = groupIndex;
            // Attributes and skills are cloned, so changes made during battle leave the monster
            // template untouched.
            oriAttribute = monster.attribute.Clone();
            attribute = oriAttribute.Clone();
            for (int i = 0; i < monster.skillList.Count; i++)
            {
                AddSkill(monster.skillList[i].Clone());
            }
            
            battleTip01 = monster.battleTip01;
            battleTip02 = monster.battleTip02;
            
            InitEntity(entity);
            SetSelfPos(selfPos);
            SetModelType(monster.modelWord,monster.modelMainColor, monster.modelWordColor);
            rootMonster = monster;
            
            // set ai component
            AIComponent aiComponent = (AIComponent)entity.GetIComponent("AIComponent");
            // A null or empty aiKey falls back to the "MonsterAI01" table; otherwise the monster's
            // own key is used.
            if (monster.aiKey == null || monster.aiKey == "")
            {
                aiComponent.defaultTableKey = "MonsterAI01";
            }
            else
            {
                aiComponent.defaultTableKey = monster.aiKey;
            }

            ActionStateSystem.instance.AddWatchEntity(entity);
            battleData = inputData;
        }

        public void AddSkill(SkillData skillData)
        {
            skillList.Add(skillData);
            if (skillData.IsSkillReleasable())
            {
                releasableSkillList.Add(skillData);
            }
        }

        /// <summary>
        /// Stacking rules, decided by the incoming buff's sameBuffSettleEnum. Ignore drops a
        /// duplicate key. Cover replaces the old buff. PasteParam merges its parameters into the
        /// existing buff. CasterIndependent adds a separate copy unless this caster already has
        /// one. The loop runs backwards because Cover removes entries while it walks the list.
        /// </summary>
        public void AddBuff(BuffBase buff)
        {
            bool hasSameBuff = false;
            bool casterIndependentHasSameCaster = false;
            for (int i = buffList.Count-1;i>=0;i--)
            {
                if (buffList[i].key == buff.key)
                {
                    hasSameBuff = true;
                    if (buff.sameBuffSettleEnum != BuffBase.SameBuffSettleEnum.Ignore)
                    {
                        if (buff.sameBuffSettleEnum == BuffBase.SameBuffSettleEnum.CasterIndependent)
                        {
                            if (buffList[i].caster == buff.caster)
                            {
                                casterIndependentHasSameCaster = true;
                            }
                        }
                        else if (buff.sameBuffSettleEnum == BuffBase.SameBuffSettleEnum.Cover)
                        {
                            // Cover: the old entry leaves through RemoveBuff, so its OnRemoveBuff
                            // runs before the new buff's OnAddBuff.
                            RemoveBuff(buffList[i]);
                            buffList.Add(buff);
                            buff.OnAddBuff(this);
                        }
                        else if (buff.sameBuffSettleEnum == BuffBase.SameBuffSettleEnum.PasteParam)
                        {
                            buffList[i].PasteParam(buff);
                        }
                    }
                }
            }

            // No buff with this key was found, so the buff is added whatever its settle rule.
            if (!hasSameBuff)
            {
                buffList.Add(buff);
                buff.OnAddBuff(this);
            }
            else if(buff.sameBuffSettleEnum == BuffBase.SameBuffSettleEnum.CasterIndependent && !casterIndependentHasSameCaster)
            {
                buffList.Add(buff);
                buff.OnAddBuff(this);
            }
        }

        public void RemoveBuff(BuffBase buff)
        {
            // OnRemoveBuff runs after removal, so the buff is already gone from buffList when its
            // hook fires.
            buffList.Remove(buff);
            buff.OnRemoveBuff(this);
        }
        
        public void BattleStartCallback()
        {
            // Start hooks run in this order: skills, then for team members their bestProperty
            // entries, then the effects of each equipped item, skipping null slots. Monsters only
            // get the skill hooks.
            for (int i = 0; i < skillList.Count; i++)
            {
                skillList[i].BattleStartCallback(this);
            }

            if (rootTeamMember != null)
            {
                for (int i = 0; i < rootTeamMember.bestProperty.Count; i++)
                {
                    rootTeamMember.bestProperty[i].BattleStartCallback(this);
                }

                foreach (var item in rootTeamMember.equipList)
                {
                    if (item != null)
                    {
                        foreach (var effectData in item.effectDatas)
                        {
                            effectData.BattleStartCallback(this, item);
                        }
                    }
                }
            }
        }

        public void BattleEndCallback()
        {
            if (rootTeamMember != null)
            {
                // Only health carries back; shield and adjusted stats go away with the live
                // attribute.
                rootTeamMember.attribute.health = attribute.health;
                for (int i = 0; i < skillList.Count; i++)
                {
                    // Skill and property end hooks receive the team member rather than this
                    // component; equipment effects receive both.
                    skillList[i].BattleEndCallback(rootTeamMember);
                }

                for (int i = 0; i < rootTeamMember.bestProperty.Count; i++)
                {
                    rootTeamMember.bestProperty[i].BattleEndCallback(rootTeamMember);
                }
                
                foreach (var item in rootTeamMember.equipList)
                {
                    if (item != null)
                    {
                        foreach (var effectData in item.effectDatas)
                        {
                            effectData.BattleEndCallback(rootTeamMember, item,this);
                        }
                    }
                }
            }
        }

        public void SetModelType(Texture modelWord, Color mainColor, Color wordColor)
        {
            // Uses the Renderer on the entity's first child; Renderer.material gives that renderer
            // its own material instance, so these settings do not reach other entities that share
            // the material.
            Renderer meshRenderer =
                entity.transform.GetChild(0).gameObject.GetComponent<Renderer>();
            meshRenderer.material.SetTexture("_MainTex", modelWord);
            meshRenderer.material.SetColor("_MainColor", mainColor);
            meshRenderer.material.SetColor("_WordColor", wordColor);
        }

        public void AddAttributeAdjustFun01(AttributeAdjustFun fun)
        {
            // Each add or remove rebuilds the stats at once, so the adjuster's effect shows
            // immediately.
            AttributeAdjustFun_1 += fun;
            AdjustAttribute();
        }
        public void AddAttributeAdjustFun02(AttributeAdjustFun fun)
        {
            AttributeAdjustFun_2 += fun;
            AdjustAttribute();
        }

        public void RemoveAttributeAdjustFun01(AttributeAdjustFun fun)
        {
            AttributeAdjustFun_1 -= fun;
            AdjustAttribute();
        }
        public void RemoveAttributeAdjustFun02(AttributeAdjustFun fun)
        {
            AttributeAdjustFun_2 -= fun;
            AdjustAttribute();
        }
        
        public void AdjustAttribute()
        {
            // Health and shield are running battle values rather than derived stats, so they are
            // saved before the rebuild and restored after it; everything else is recomputed from
            // oriAttribute.
            float health = attribute.health;
            float sheild = attribute.sheild;
            
            attribute = oriAttribute.Clone();
            if (AttributeAdjustFun_1 != null)
            {
                // All tier-1 adjusters run, then all tier-2 ones, each modifying the same fresh
                // clone, so tier 2 sees tier 1's result.
                AttributeAdjustFun_1(this,attribute);
            }
            if (AttributeAdjustFun_2 != null)
            {
                AttributeAdjustFun_2(this,attribute);
            }

            attribute.health = health;
            attribute.sheild = sheild;
            
            // After the adjusters, each resistance is clamped to -200..100: fireResistance 80 plus
            // an adjuster's +50 gives 130, stored as 100, and -250 becomes -200.
            if (attribute.primaryResistance < -200)
            {
                attribute.primaryResistance = -200;
            }
            if (attribute.waterResistance < -200)
            {
                attribute.waterResistance = -200;
            }
            if (attribute.fireResistance < -200)
            {
                attribute.fireResistance = -200;
            }
            if (attribute.airResistance < -200)
            {
                attribute.airResistance = -200;
            }
            if (attribute.thunderResistance < -200)
            {
                attribute.thunderResistance = -200;
            }



            if (attribute.primaryResistance > 100)
            {
                attribute.primaryResistance = 100;
            }
            if (attribute.waterResistance > 100)
            {
                attribute.waterResistance = 100;
            }
            if (attribute.fireResistance > 100)
            {
                attribute.fireResistance = 100;
            }
            if (attribute.airResistance > 100)
            {
                attribute.airResistance = 100;
            }
            if (attribute.thunderResistance > 100)
            {
                attribute.thunderResistance = 100;
            }
        }

        public void SetSelfPos(Vector2Int pos)
        {
            selfLogicPos = pos;
        }

        public Vector2Int GetTargetPos()
        {
            return curTargetPos;
        }

        public Vector3 GetTargetScenePos()
        {
            // Converts the stored logic grid position to scene coordinates through BattleSystem.
            return BattleSystem.Instance.GetScenePosByRolePos(curTargetPos);
        }

        public Vector3 GetSelfScenePos()
        {
            return BattleSystem.Instance.GetScenePosByRolePos(selfLogicPos);
        }
        
        public Vector3 GetProtecteeScenePos()
        {
            // Requires Protectee to be set; with it null this throws NullReferenceException.
            return BattleSystem.Instance.GetScenePosByRolePos(Protectee.GetSelfLogicPos());
        }

        public Vector2Int GetSelfLogicPos()
        {
            return selfLogicPos;
        }

        public SkillData GetCurSkillData()
        {
            return curSkillData;
            
        }
        
        public void OnRoundStart(ref bool waitInRoundStart)
        {
            if (buffList != null)
            {
                // Walking backwards means that a buff removing itself through RemoveBuff during
                // its callback does not shift entries still to be visited. Every buff and skill
                // gets the same ref flag, and any of them may set it.
                for (int i = buffList.Count - 1; i >= 0; i--)
                {
                    buffList[i].OnRoundStart(this,ref waitInRoundStart);
                }
            }

            if (skillList != null)
            {
                for (int i = skillList.Count - 1; i >= 0; i--)
                {
                    skillList[i].OnRoundStart(this, ref waitInRoundStart);
                }
            }
        }

        public void OnRoundEnd()
        {
            if (buffList != null)
            {
                for (int i = buffList.Count - 1; i >= 0; i--)
                {
                
                    buffList[i].OnRoundEnd(this);
                }
            }

            // Skills must not be added to or removed from skillList during these callbacks, since
            // a List throws InvalidOperationException when it changes under foreach.
            foreach (var skillData in skillList)
            {
                skillData.OnRoundEnd(this);
            }
        }

        public void CommonRunableCheck(CharacterComponent character,ref bool runable)
        {
            if (character.isDead)
            {
                runable = false;
            }
        }
    
        public void SetReleasingSkillData(Vector2Int targetPos, SkillData skillData, List<CharacterComponent> targets)
        {
            curTargetPos = targetPos;
            curSkillData = skillData;
            curTargets = targets;
            skillRecord.Add(new SkillRecordElement(skillData, targetPos, targets, SkillRecord.Count));

        }
    
        public void SkillCalculate()
        {
            // Relies on SetReleasingSkillData having stored the skill, targets and position
            // beforehand.
            curSkillData.GetSkill().SkillCalculate(curTargets, curSkillData, this,curTargetPos);
        }

        public void TakeDamage(float amount, DamageType damageType)
        {
            // Shield absorbs first. Example: shield 10, health 50, amount 15; shield becomes -5,
            // that overflow is added to health (45) and shield is reset to 0. With no shield, the
            // full amount comes off health.
            if (attribute.sheild > 0)
            {
                attribute.sheild -= amount;
                if (attribute.sheild < 0)
                {
                    attribute.health += attribute.sheild;
                    attribute.sheild = 0f;
                }
            }
            else
            {
                attribute.health -= amount;
            }

            // Health is floored at 0 and BattleSystem is told of the death; this method does not
            // set isDead itself.
            if (attribute.health <= 0)
            {
                attribute.health = 0;
                BattleSystem.Instance.CharacterOnDead(this);
            }
            
        }

        public void TakeHealing(float amount, HealType healType)
        {
            // Health healing is capped at maxHealth (health 90, max 100, heal 25 gives 100);
            // shield healing has no cap; any other heal type changes nothing.
            if (healType == HealType.health)
            {
                attribute.health += amount;
                if (attribute.health > attribute.maxHealth)
                {
                    attribute.health = attribute.maxHealth;
                }
            }
            else if(healType == HealType.sheild)
            {
                attribute.sheild += amount;
            }
        }

        public void TakeRebirth(float amount)
        {
            // Clears isDead and adds the amount to health without capping it; onRebirthFun is
            // invoked directly, so it needs a subscriber or the call throws
            // NullReferenceException.
            isDead = false;
            attribute.health += amount;
            onRebirthFun();
        }

        private void InitColliderEvent()
        {
            // Subscribes to the interaction tool found in the entity's children; click and hover
            // go to BattleSystem, and leaving clears the hover by passing null.
            EntityInteractTool colliderTool = entity.GetComponentInChildren<EntityInteractTool>();
            colliderTool.mouseEnterCB += MouseEnter;
            colliderTool.mouseExitCB += MouseExit;
            colliderTool.mouseDownCB += MouseDown;
        }

        private void MouseDown()
        {
            BattleSystem.Instance.OnClickCharacter(this);
        }
   
        private void MouseEnter()
        {
            BattleSystem.Instance.SetMouseOverGrid(this);
        }

        private void MouseExit()
        {
            BattleSystem.Instance.SetMouseOverGrid(null);
        }
        
        [Serializable]
        public class Attribute
        {
            public float health;
            public float sheild;
            public float maxHealth;
            public float attack;
            public float speed;
            public float heal;

            public float primaryResistance;
            public float waterResistance;
            public float fireResistance;
            public float airResistance;
            public float thunderResistance;

            /// <summary>
            /// Copies all eleven fields into a new instance, so later changes to the clone do not
            /// reach the source.
            /// </summary>
            public Attribute Clone()
            {
                Attribute attribute = new Attribute();
                attribute.health = health;
                attribute.sheild = sheild;
                attribute.maxHealth = maxHealth;
                attribute.attack = attack;
                attribute.speed = speed;
                attribute.heal = heal;

                attribute.primaryResistance = primaryResistance;
                attribute.waterResistance = waterResistance;
                attribute.fireResistance = fireResistance;
                attribute.airResistance = airResistance;
                attribute.thunderResistance = thunderResistance;

                
                return attribute;
            }

            public void Add(AttributeElement attributeElement)
            {
                // Add puts floors on several stats: maxHealth, attack and speed stay at least 1,
                // shield and heal at least 0. Example: maxHealth 5 with a Health element of -10
                // gives 1. Resistances are unbounded here and are clamped only in AdjustAttribute.
                if (attributeElement.type == AttrEnum.Health)
                {
                    // A Health element changes maxHealth, not current health.
                    maxHealth = maxHealth + attributeElement.num;
                    if (maxHealth < 1)
                    {
                        maxHealth = 1;
                    }
                }else if (attributeElement.type == AttrEnum.Sheild)
                {
                    sheild = sheild + attributeElement.num;
                    if (sheild < 0)
                    {
                        sheild = 0;
                    }
                }else if (attributeElement.type == AttrEnum.Attack)
                {
                    attack = attack + attributeElement.num;
                    if (attack < 1)
                    {
                        attack = 1;
                    }
                }else if (attributeElement.type == AttrEnum.Speed)
                {
                    speed = speed + attributeElement.num;
                    if (speed < 1)
                    {
                        speed = 1;
                    }
                }else if (attributeElement.type == AttrEnum.Heal)
                {
                    heal = heal + attributeElement.num;
                    if (heal < 0)
                    {
                        heal = 0;
                    }
                }
                else if (attributeElement.type == AttrEnum.PrimaryResistance)
                {
                    primaryResistance += attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.WaterResistance)
                {
                    waterResistance += attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.FireResistance)
                {
                    fireResistance += attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.AirResistance)
                {
                    airResistance += attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.ThunderResistance)
                {
                    thunderResistance += attributeElement.num;
                }
            }
            public void Remove(AttributeElement attributeElement)
            {
                // Subtracts with no floors, unlike Add, so a value that Add clamped is not
                // restored exactly: maxHealth 5, adding -10 gives 1, and removing that element
                // then gives 11.
                if (attributeElement.type == AttrEnum.Health)
                {
                    maxHealth = maxHealth - attributeElement.num;
                }else if (attributeElement.type == AttrEnum.Sheild)
                {
                    sheild = sheild - attributeElement.num;
                }else if (attributeElement.type == AttrEnum.Attack)
                {
                    attack = attack - attributeElement.num;
                }else if (attributeElement.type == AttrEnum.Speed)
                {
                    speed = speed - attributeElement.num;
                }else if (attributeElement.type == AttrEnum.Heal)
                {
                    heal = heal - attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.PrimaryResistance)
                {
                    primaryResistance -= attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.WaterResistance)
                {
                    waterResistance -= attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.FireResistance)
                {
                    fireResistance -= attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.AirResistance)
                {
                    airResistance -= attributeElement.num;
                }
                else if (attributeElement.type == AttrEnum.ThunderResistance)
                {
                    thunderResistance -= attributeElement.num;
                }
            }

        }
        
        
        public enum CharacterTypeEnum
        {
            Monster,
            Player
        }
    }

    
}

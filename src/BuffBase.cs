/*
 * Base type for character buffs. It holds each buff's identity, display and stacking settings,
 * supplies empty lifecycle hooks for subclasses to override, and builds buff instances from a
 * BuffEnum by class name. A buff is made with CreateBuff, filled by SetParam from string
 * parameters, then attached with OnAddBuff. SetParam has to come first, because subclasses such as
 * Buff04 read the parsed values inside OnAddBuff.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    //角色Buff类.
    public class BuffBase
    {
        public BuffEnum key;
        public string name;
        public string description; //buff的描述
        public bool showInGame;//是否显示在游戏中

        /// <summary>
        /// 寄生角色
        /// </summary>
        public CharacterComponent character;
        /// <summary>
        /// 施法者
        /// </summary>
        public CharacterComponent caster;
        /// <summary>
        /// 相同buff处理方式
        /// </summary>
        public SameBuffSettleEnum sameBuffSettleEnum;

        public enum SameBuffSettleEnum
        {
            Ignore, //忽略,维持原状.如果被攻击死亡等效果原始buff保留
            Cover,//覆盖,即原来的buff移除,新的buff生效
            CasterIndependent, //施法者独立,不同施法者上的buff都保留
            PasteParam, //吸取高参数,保留一个,但是用高参数覆盖之前的参数
        }
        
        /// <summary>
        /// 标题对应的实现类名字
        /// </summary>
        public static Dictionary<BuffEnum, string> buffChildNameDict
            = new Dictionary<BuffEnum, string>
            {
                {BuffEnum.Buff01_UnDead, "Buff01"},
                {BuffEnum.Buff02_Burn, "Buff02"},
                {BuffEnum.Buff03_Freeze, "Buff03"},
                {BuffEnum.Buff04_FlashLighting, "Buff04"},
                {BuffEnum.Buff05_FireFly, "Buff05"},
                {BuffEnum.Buff06_ArmourDissolve, "Buff06"},
                {BuffEnum.Buff07_SweepMillionsWeak, "Buff07"},
            };

        /// <summary>
        /// 加buff时作用.一般做挂载fun用
        /// </summary>
        /// <param name="character"></param>
        public virtual void OnAddBuff(CharacterComponent character)
        {
            // Subclass overrides attach their handlers and then call this, which records the
            // holder that PasteParam and later logic use.
            this.character = character;
            BattleSystem.Instance.AddPriorityHBList(character);
            BattleSystem.Instance.UpdateBuff(character);
        }

        /// <summary>
        /// 删除buff时作用
        /// </summary>
        /// <param name="character"></param>
        public virtual void OnRemoveBuff(CharacterComponent character)
        {
            // Only refreshes the buff display; detaching handlers is left to the overrides.
            BattleSystem.Instance.UpdateBuff(character);
        }

        /// <summary>
        /// 轮次开始时,waitInRoundStart为false时会自动结束流程
        /// </summary>
        /// <param name="character"></param>
        public virtual void OnRoundStart(CharacterComponent character, ref bool waitInRoundStart)
        {
            
        }
        
        /// <summary>
        /// 轮次结束时,buff持有者的行动条逻辑
        /// </summary>
        /// <param name="character"></param>
        public virtual void OnRoundEnd(CharacterComponent character)
        {
            
        }

        /// <summary>
        /// 复制参数,一般用于buff添加时刷新数据,例如对方连接buff等.
        /// </summary>
        /// <param name="buffBase"></param>
        public virtual void PasteParam(BuffBase buffBase)
        {
        }

        /// <summary>
        /// 根据字典参数获取对应解析进数据
        /// </summary>
        /// <param name="param"></param>
        public virtual void SetParam(Dictionary<string, string> param)
        {
        }

        /// <summary>
        /// 获取该buff的图标
        /// </summary>
        /// <param name="iconText">图标文字</param>
        /// <param name="bg01Color">图标背景01颜色</param>
        /// <param name="textColor">文字颜色</param>
        /// <param name="number">buff剩余回合数</param>
        public virtual void GetDisplayData(out string iconText, out Color bg01Color, out Color textColor,
            out int number)
        {
            // Defaults for buffs without their own icon, such as Buff01: a question mark on white,
            // with number 0.
            iconText = "?";
            bg01Color = Color.white;
            textColor = Color.white;
            number = 0;
        }
        public virtual string GetActualNumberDescription()
        {
            // Falls back to the fixed description set in the subclass constructor.
            return description;
        }

        /// <summary>
        /// 根据枚举来生成对应类
        /// </summary>
        public static BuffBase CreateBuff(BuffEnum buffEnum)
        {
            // A key missing from buffChildNameDict throws KeyNotFoundException, and a name that
            // does not resolve gives a null type, which CreateInstance rejects with
            // ArgumentNullException. The class also needs a public parameterless constructor.
            return (BuffBase) System.Activator.CreateInstance(
                System.Type.GetType("Alchemy." + buffChildNameDict[buffEnum]));
        }
    }
}

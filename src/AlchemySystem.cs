using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// Holds the recipe maps and the shared number words and element colours of the alchemy
    /// screens. Instance is set in Awake, before any view is initialised.
    /// </summary>
    public class AlchemySystem : MonoBehaviour
    {
        public static AlchemySystem Instance;

        public Dictionary<int, ConfigLoopMap> loopMapDicts;

        /// <summary>
        /// Chinese numerals for 0 to 999: save slots, property, effect and skill levels, and
        /// element counts, which grow with quality.
        /// </summary>
        public static Dictionary<int, string> numberTranDict01 = InitNumberTranDict(
            new string[] { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" }, "十", "百", "零");

        /// <summary>
        /// Skill name suffixes by level for 0 to 999. Level 0 adds nothing, so an unlevelled skill
        /// shows its bare name.
        /// </summary>
        public static Dictionary<int, string> numberTranDict02 = InitNumberTranDict(
            new string[] { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" }, "拾", "佰", "");

        /// <summary>
        /// Element dots and grade frames, in the colours SkillBase.ColorDict01 gives the elements.
        /// </summary>
        public static Dictionary<Item.ElementEnum, Color> elementColorDict01 = new Dictionary<Item.ElementEnum, Color>()
        {
            { Item.ElementEnum.Water, new Color32(164, 214, 221, 255)},
            { Item.ElementEnum.Fire, new Color32(221, 164, 164, 255)},
            { Item.ElementEnum.Air, new Color32(169, 221, 164, 255)},
            { Item.ElementEnum.Thunder, new Color32(221, 219, 164, 255)}
        };

        /// <summary>
        /// The filled grade slots, a deeper shade of each element.
        /// </summary>
        public static Dictionary<Item.ElementEnum, Color> elementColorDict02 = new Dictionary<Item.ElementEnum, Color>()
        {
            { Item.ElementEnum.Water, new Color32(84, 176, 190, 255)},
            { Item.ElementEnum.Fire, new Color32(190, 84, 84, 255)},
            { Item.ElementEnum.Air, new Color32(94, 180, 84, 255)},
            { Item.ElementEnum.Thunder, new Color32(190, 186, 84, 255)}
        };

        /// <summary>
        /// The loop ring, a paler shade of each element.
        /// </summary>
        public static Dictionary<Item.ElementEnum, Color> elementColorDict03 = new Dictionary<Item.ElementEnum, Color>()
        {
            { Item.ElementEnum.Water, new Color32(214, 237, 240, 255)},
            { Item.ElementEnum.Fire, new Color32(240, 214, 214, 255)},
            { Item.ElementEnum.Air, new Color32(216, 240, 214, 255)},
            { Item.ElementEnum.Thunder, new Color32(240, 239, 214, 255)}
        };

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            Instance = this;
            InitLoopMapConfig();
        }

        private void InitLoopMapConfig()
        {
            loopMapDicts = new Dictionary<int, ConfigLoopMap>();
            foreach (var loopMap in Resources.LoadAll<ConfigLoopMap>("Config/LoopMap"))
            {
                // Maps with the same loopMapID overwrite one another.
                loopMapDicts[loopMap.loopMapID] = loopMap;
            }
        }

        /// <summary>
        /// Writes 0 to 999 as numerals: 10 is "十", 15 "十五", 105 "一百零五", 110 "一百一十".
        /// </summary>
        private static Dictionary<int, string> InitNumberTranDict(string[] digits, string ten, string hundred, string zeroWord)
        {
            Dictionary<int, string> dict = new Dictionary<int, string>();
            dict[0] = zeroWord;
            for (int i = 1; i < 1000; i++)
            {
                int h = i / 100;
                int t = i / 10 % 10;
                int o = i % 10;
                string word = "";
                if (h > 0)
                {
                    word += digits[h] + hundred;
                }
                if (t > 0)
                {
                    // A lone ten is read without "一", but 110 keeps it.
                    if (h == 0 && t == 1)
                        word += ten;
                    else
                        word += digits[t] + ten;
                }
                else if (h > 0 && o > 0)
                {
                    word += digits[0];
                }
                if (o > 0)
                {
                    word += digits[o];
                }
                dict[i] = word;
            }
            return dict;
        }
    }
}

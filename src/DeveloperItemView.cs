/*
 * Creates test items from a typed ID, quality and count, shows a tip for them and puts them in the
 * bag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class DeveloperItemView : MonoBehaviour
    {
        public InputField inputID;
        public InputField inputQuality;
        public InputField inputCount;
        public Button btnGenerate;
        public Button btnBG;

        private void Awake()
        {
            btnGenerate.onClick.AddListener(Generate);
            btnBG.onClick.AddListener(() =>
            {
                this.gameObject.SetActive(false);
            });
        }

        private void Generate()
        {
            // int.Parse throws on empty or non-numeric input. An ID with no item config stops here
            // before anything is created.
            int itemID = int.Parse(inputID.text);
            //存在配置
            if (!ItemSystem.Instance.itemConfigDict.ContainsKey(itemID))
            {
                return;
            }
            List<Item> tempList = new List<Item>();
            int quality = int.Parse(inputQuality.text);
            int count = int.Parse(inputCount.text);
            for (int i = 0; i < count; i++)
            {
                // Each item is built by ItemSystem with the typed quality and then tagged as
                // material.
                Item newObj = ItemSystem.Instance.InitNewItem(itemID, quality);
                newObj.AddTag(Item.TagEnum.Material);
                tempList.Add(newObj);
            }

            // A count of zero or less creates no items and shows no tip, but the empty list is
            // still passed to the bag.
            if (count > 0)
            {
                List<string> tipList = new List<string>();
                tipList.Add("获得 " + tempList[0].GetConfig().name + " X " + count);
                TipSystem.Instance.AddTipB(tipList, new Vector3(120, 400));
            }

            ItemSystem.Instance.BagAddItems(tempList);
            // The progress update runs after the items are in the bag, so it sees them.
            GameProgressSystem.Instance.UpdateGameProgress();
        }
    }
}

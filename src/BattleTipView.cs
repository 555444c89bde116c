/*
 * Shows a tooltip panel with a title, two text blocks and a row of buff cells. ShowWord stores the
 * texts and starts a coroutine that writes them, hides the panel for one frame, then sizes the
 * content area and stacks the two blocks from the measured text heights. UpdateBuff reuses cells
 * cloned from a template, filling one cell per buff and hiding the rest. InitViewLogic must run
 * first, because it creates the cell list that UpdateBuff indexes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class BattleTipView : MonoBehaviour
    {
        public Text textName;
        public Text textTip01;
        public Text textTip02;

        public RectTransform tipContent;

        public RectTransform rootBuff;
        public RectTransform tempBuff;

        private string titleWord;
        private string tip01Word;
        private string tip02Word;

        /// <summary>
        /// Holds cells cloned from tempBuff. The list only grows; cells not needed are hidden
        /// rather than destroyed.
        /// </summary>
        private List<RectTransform> buffCellList;

        public void InitViewLogic()
        {
            tempBuff.gameObject.SetActive(false);

            buffCellList = new List<RectTransform>();
        }

        public void ShowCharacterTip(CharacterComponent character)
        {
            // ShowWord ends by hiding the buff row, so this buff update must come after it or the
            // character's buffs would not appear.
            ShowWord(character.charName, character.battleTip01, character.battleTip02);

            UpdateBuff(character.buffList);
        }

        public void ShowWord(string textTitle, string textTip01, string textTip02)
        {
            titleWord = textTitle;
            tip01Word = textTip01;
            tip02Word = textTip02;

            // The panel is activated before the coroutine starts because Unity cannot start a
            // coroutine on an inactive GameObject.
            this.gameObject.SetActive(true);

            StartCoroutine("UpdateCharacterTipView");

            UpdateBuff(null);
        }

        public void HideCharacterTip()
        {
            this.gameObject.SetActive(false);
        }


        IEnumerator UpdateCharacterTipView()
        {
            textName.text = titleWord;
            textTip01.text = tip01Word;
            textTip02.text = tip02Word;

            // The panel is scaled to zero for the first frame so it is not seen before the text
            // layout settles. It is restored after the end of the frame.
            GetComponent<RectTransform>().localScale = Vector3.zero;

            yield return new WaitForEndOfFrame();

            GetComponent<RectTransform>().localScale = Vector3.one;

            LayoutRebuilder.ForceRebuildLayoutImmediate(textTip01.rectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(textTip02.rectTransform);

            // Content height is both text heights plus a gap of 5. For example, heights of 40 and
            // 60 give 105, the first block sits at y -20, and the second sits at -(30 + 40 + 5) =
            // -75.
            float height = 5 + textTip01.rectTransform.sizeDelta.y + textTip02.rectTransform.sizeDelta.y;
            tipContent.sizeDelta = new Vector2(tipContent.sizeDelta.x, height);

            Vector3 firstTextPos = new Vector3(0, -textTip01.rectTransform.sizeDelta.y * 0.5f);
            Vector3 secondTextPos = new Vector3(0, -textTip02.rectTransform.sizeDelta.y * 0.5f - textTip01.rectTransform.sizeDelta.y - 5);
            textTip01.transform.localPosition = firstTextPos;
            textTip02.transform.localPosition = secondTextPos;
        }

        public void UpdateBuff(List<BuffBase> buffList)
        {
            if (buffList == null)
            {
                rootBuff.gameObject.SetActive(false);
                return;
            }

            rootBuff.gameObject.SetActive(true);

            for (int i = 0; i < buffList.Count; i++)
            {
                if (i >= buffCellList.Count)
                {
                    // A new cell is cloned only when there are fewer cells than buffs, so existing
                    // cells are reused first.
                    buffCellList.Add(Instantiate(tempBuff, rootBuff));
                }

                BuffBase buff = buffList[i];
                RectTransform cell = buffCellList[i];


                cell.gameObject.SetActive(true);

                string showText;
                Color bgColor;
                Color textColor;
                int endTime;    

                buff.GetDisplayData(out showText, out bgColor, out textColor, out endTime);

                Text textIcon = cell.Find("textIcon").GetComponent<Text>();
                textIcon.text = showText;
                textIcon.color = textColor;

                Image bg = cell.Find("bg_1").GetComponent<Image>();
                bg.color = bgColor;

                Text textTime = cell.Find("textTime").GetComponent<Text>();
                textTime.text = endTime.ToString();

                // Listeners are cleared first because a reused cell would otherwise keep the
                // handler of the buff it showed before.
                cell.Find("btnClick").GetComponent<Button>().onClick.RemoveAllListeners();
                cell.Find("btnClick").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // buff and cell are declared inside the loop, so each handler captures its own
                    // pair.
                    TipSystem.Instance.SetTipA(buff.GetActualNumberDescription(), cell.position);
                });
            }

            // Cells beyond the current buff count are hidden. With an empty list every cell is
            // hidden, but the row itself stays active.
            for (int i = buffList.Count; i < buffCellList.Count; i++)
            {
                buffCellList[i].gameObject.SetActive(false);
            }
        }
    }
}

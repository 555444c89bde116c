/*
 * Shows numbers as rows of single-digit Text children on pooled copies of a template, tinted by
 * type and animated with DOTween. PlayFloatingWord takes a word from the pool or clones the
 * template, then lays out and colours the digits. It then starts a coroutine that animates each
 * digit in turn and returns the word to the pool after a pause. WriteOffAllFloatingWord stops
 * every running animation and returns all active words to the pool at once. Init must run first,
 * because it creates the pool and the active list.
 */
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 漂浮数字板
/// </summary>
public class UIFloatingWordBoard : MonoBehaviour
{
    /// <summary>
    /// Template whose children are the Text digit slots. A number with more characters than there
    /// are slots is cut off.
    /// </summary>
    public RectTransform tempFloatingWord;
    /// <summary>
    /// The rise takes wordFlyingTime minus 0.2s, which is 0.1s, and the settle takes 0.2s, so each
    /// digit animates for 0.3s.
    /// </summary>
    private float wordFlyingTime = 0.3f;
    private float wordFlyingInterval = 0.1f;
    private float wordHangUpTime = 0.8f;
    public RectTransform root;
    /// <summary>
    /// The pool holds hidden words ready for reuse. The list holds the words now shown, so that
    /// WriteOffAllFloatingWord can reclaim them.
    /// </summary>
    Stack<RectTransform> floatingWordPool;
    List<RectTransform> playingWordList;
    /// <summary>
    /// A type missing from this table makes InitFloatingWord throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<FloatingWordTypeEnum, Color> wordTypeColorDict = new Dictionary<FloatingWordTypeEnum, Color>
    {
        {FloatingWordTypeEnum.PrimaryDamage, new Color32(50,50,5,255)},
        {FloatingWordTypeEnum.WaterDamage, new Color32(95,124,149,255)},
        {FloatingWordTypeEnum.FireDamage, new Color32(150,98,85,255)},
        {FloatingWordTypeEnum.AirDamage, new Color32(42,87,67,255)},
        {FloatingWordTypeEnum.ThunderDamage, new Color32(94,94,54,255)},
        {FloatingWordTypeEnum.Heal, new Color32(135,195,159,255)},
        {FloatingWordTypeEnum.Sheild, new Color32(97,105,113,255)},
    };

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        floatingWordPool = new Stack<RectTransform>();
        playingWordList = new List<RectTransform>();
        tempFloatingWord.gameObject.SetActive(false);
    }

    /// <summary>
    /// 开始播放
    /// </summary>
    /// <param name="pos">飘字位置</param>
    /// <param name="number">数值</param>
    public void PlayFloatingWord(Vector3 pos, int number, FloatingWordTypeEnum floatingWordType)
    {
        RectTransform floatingWord;
        if (floatingWordPool.Count == 0)
        {
            floatingWord = Instantiate<RectTransform>(tempFloatingWord, root);
        }
        else
        {
            floatingWord = floatingWordPool.Pop();
        }
        playingWordList.Add(floatingWord);
        floatingWord.position = pos;
        InitFloatingWord(floatingWord, number, floatingWordType);
        StartCoroutine(PlayAnimation(floatingWord));
    }

    /// <summary>
    /// 创建飘字
    /// </summary>
    private void InitFloatingWord(RectTransform floatingWord, int number, FloatingWordTypeEnum floatingWordType)
    {
        string numberString = number.ToString();
        // Centres the digits in steps of 16. For "123", x starts at -16 and the digits sit at -16,
        // 0 and 16. A minus sign counts as one character.
        float posX = (numberString.Length - 1) * -8;
        floatingWord.gameObject.SetActive(true);
        for (int i = 0; i < floatingWord.childCount; i++)
        {
            Text text = floatingWord.GetChild(i).GetComponent<Text>();
            if (i < numberString.Length)
            {
                text.text = numberString[i] + "";
                text.gameObject.SetActive(true);
                // Each digit starts below its resting place at half scale, and PlayAnimation
                // raises and grows it.
                text.transform.localPosition = new Vector3(posX, -20, 0);
                text.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                text.color = wordTypeColorDict[floatingWordType];
                posX += 16;
            }
            else
            {
                text.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    ///  播放动画
    /// </summary>
    IEnumerator PlayAnimation(RectTransform floatingWord)
    {
        for (int i = 0; i < floatingWord.childCount; i++)
        {
            Text text = floatingWord.GetChild(i).GetComponent<Text>();
            // Only digits enabled by InitFloatingWord animate, each starting wordFlyingInterval
            // after the previous one.
            if (text.gameObject.activeInHierarchy)
            {
                // The digit rises to y 5 and then settles back to 0, and grows to 1.6 and then
                // shrinks back to 1.
                text.transform.DOLocalMoveY(5, wordFlyingTime - 0.2f, false).OnComplete(() =>
                    {
                        text.transform.DOLocalMoveY(0, 0.2f);
                    });
                text.transform.DOScale(1.6f, wordFlyingTime - 0.2f).OnComplete(() =>
                    {
                        text.transform.DOScale(1, 0.2f);
                    });
                yield return new WaitForSeconds(wordFlyingInterval);
            }
        }
        // For a three-digit number the word stays visible for 3 × 0.1 + 0.8 = 1.1s before it is
        // hidden and pooled.
        yield return new WaitForSeconds(wordHangUpTime);
        floatingWord.gameObject.SetActive(false);
        playingWordList.Remove(floatingWord);
        floatingWordPool.Push(floatingWord);
    }

    /// <summary>
    /// 结算浮动字符
    /// </summary>
    public void WriteOffAllFloatingWord()
    {
        // Stopping every coroutine first keeps a running PlayAnimation from pushing the same word
        // into the pool a second time; the digits' tweens are killed too, so they do not move a
        // digit that is played again.
        StopAllCoroutines();
        // Iterates backwards so that RemoveAt does not shift entries that have not been visited
        // yet.
        for (int i = playingWordList.Count - 1; i >= 0; i--)
        {
            var floatingWord = playingWordList[i];
            for (int j = 0; j < floatingWord.childCount; j++)
            {
                floatingWord.GetChild(j).DOKill();
            }
            floatingWord.gameObject.SetActive(false);
            playingWordList.RemoveAt(i);
            floatingWordPool.Push(floatingWord);
        }
    }
}

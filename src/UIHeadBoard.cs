/*
 * Drives a character's head board: a layered hp and shield bar from UIMultiSlider, the hp text,
 * the buff icons, and switches for the name, number and buff panels. InitBloodLine must be called
 * first; it initialises the slider and the buff pool and stores maxHp, curHp and the shield.
 * UpdateState clamps the new hp and either animates the change over bloodLineChangeDuration
 * through ChangeBloodLine or, on an inactive board, applies it at once through UpdateBloodLine.
 * Layers 0, 2 and 3 track hp and layer 1 tracks hp plus shield, all as fractions of maxHp, or of
 * hp plus shield when that sum passes maxHp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchemy
{
    public class UIHeadBoard : MonoBehaviour
    {
        #region BTN
        public UIMultiSlider bloodLine;  //血条
        public RectTransform healthBoard;   //血量数字板
        public Text textHealth;             //血量文本
        public RectTransform buffBoard;     //小buff板
        public RectTransform nameBoard;     //姓名板
        public Text textName;              //姓名文本
        public RectTransform tempBuffIcon;  //buff预设
        public RectTransform rootBuff;      //buff父节点
        #endregion

        #region 变量
        float maxHp;      //最大血量
        float curHp;      //当前血量
        /// <summary>
        /// The shield is added on top of curHp when the bar and the text are drawn.
        /// </summary>
        float sheildValue;//当前拥有的护盾量

        List<RectTransform> buffCellList; //buff图标列表
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        void Init()
        {
            // Each InitBloodLine call rebuilds the slider's layer list and starts a new, empty
            // buff cell list.
            bloodLine.Init();
            buffCellList=new List<RectTransform>();
            tempBuffIcon.gameObject.SetActive(false);
        }

        #region 状态更新
        /// <summary>
        /// 更新状态（血量、护盾）
        /// </summary>
        public void UpdateState(float newHp,float newSheildValue)
        {
            // Only hp is clamped: with maxHp 100, 130 becomes 100 and -5 becomes 0, while the
            // shield passes through unchanged.
            if(newHp>maxHp)
            {
                newHp=maxHp;
            }
            if(newHp<0)
            {
                newHp=0;
            }
            // Coroutines cannot start on an inactive object, so a hidden board takes the new values
            // at once, without the animation.
            if(gameObject.activeInHierarchy)
            {
                StartCoroutine(ChangeBloodLine(newHp, newSheildValue));
            }
            else
            {
                curHp=newHp;
                sheildValue=newSheildValue;
                UpdateBloodLine();
            }
        }

        /// <summary>
        /// 重置头像版
        /// </summary>
        public void ResetHeadBoard()
        {
            // Cells are hidden but kept, so the next UpdateBuff reuses them.
            for (int i = 0; i < buffCellList.Count; i++)
            {
                buffCellList[i].gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 初始化血条位置
        /// </summary>
        public void InitBloodLine(float maxHp,float curHp,float sheildValue)
        {
            Init();
            this.maxHp=maxHp;
            this.curHp=curHp;
            this.sheildValue=sheildValue;
            UpdateBloodLine();
        }

        #endregion

        /// <summary>
        /// 设置名字
        /// </summary>
        public void SetName(string name)
        {
            textName.text=name;
        }

        /// <summary>
        /// 更新血条显示
        /// </summary>
        void UpdateBloodLine()
        {
            // For example, with max 100, hp 80 and shield 40, the sum is 120, so the hp layers sit
            // at 80/120 ≈ 0.67 and layer 1 is full; with hp 50 and shield 20, the hp layers sit at
            // 0.5 and layer 1 at 0.7.
            float curHpAll=curHp+sheildValue;
            if(curHpAll>maxHp)  //总血量 > 最大血量
            {
                bloodLine.SetBarValue(2,curHp/curHpAll);
                bloodLine.SetBarValue(0,curHp/curHpAll);
                bloodLine.SetBarValue(3,curHp/curHpAll);
                bloodLine.SetBarValue(1,1f);
            }
            else
            {
                bloodLine.SetBarValue(2,curHp/maxHp);
                bloodLine.SetBarValue(0,curHp/maxHp);
                bloodLine.SetBarValue(3,curHp/maxHp);
                bloodLine.SetBarValue(1,curHpAll/maxHp);//只显示当前血量和护盾的加总
            }
            // With max 100, hp 80 and shield 40 the text reads "80/100+40"; the "+" part appears
            // only for a positive shield.
            if(sheildValue>0)
            {
                textHealth.text=((int)curHp).ToString()+"/"+((int)maxHp).ToString()+"+"+((int)sheildValue).ToString();
            }
            else
            {
                textHealth.text=((int)curHp).ToString()+"/"+((int)maxHp).ToString();
            }
        }
        /// <summary>
        /// 改变血条
        /// </summary>
        float bloodLineChangeDuration=1f;      //血条改变的时长
        IEnumerator ChangeBloodLine(float newHp,float newSheildValue)
        {
            float newCurAllHp=newHp+newSheildValue;
            // Written before branching because the equal-hp branch below reads the field, not the
            // parameter.
            sheildValue=newSheildValue;      //改新值
            if(newCurAllHp>maxHp)//血条换新值后目标超过血条总量
            {
                if(newHp>curHp && curHp+newSheildValue<maxHp)//新值>当前值，血条加一部分超过血条总量的血量
                {
                    // The duration is split in proportion to how far the gain goes past the
                    // maximum. For example, with max 100, cur 50, new 90 and shield 30, the total
                    // is 120, bigChange = 20/40·1 = 0.5s, and smallChange = 0.5s. A gain that
                    // starts at or past the maximum goes to the branch below.
                    float bigChange=(newCurAllHp-maxHp)/(newHp-curHp)*bloodLineChangeDuration;
                    float smallChange=bloodLineChangeDuration-bigChange;
                    // The first phase grows hp only until hp plus shield reaches the maximum; with
                    // max 100 and shield 30 it targets 70.
                    BloodLineAddHp(maxHp-newSheildValue, newSheildValue, smallChange);
                    // The overflow phase waits until the first tween's time has passed, so the two
                    // animations run one after the other.
                    yield return new WaitForSeconds(smallChange);
                    BloodLineAddHpOut(newHp,newSheildValue,bigChange);
                }
                else  //新值<当前值，则体现为totalHP先下降再上去  
                {
                    // Also a gain that starts at or past the maximum: all of it is overflow.
                    BloodLineAddHpOut(newHp,newSheildValue,bloodLineChangeDuration);
                }
                
            }
            else
            {
                if(newHp>curHp)  //新值>当前值，显示血量增加
                {
                    BloodLineAddHp(newHp,newSheildValue,bloodLineChangeDuration);
                }
                else if(newHp<curHp)  //新值<当前值，显示血量减少
                {
                    BloodLineReduceHp(newHp,newSheildValue,bloodLineChangeDuration);
                }
                else   // 当前值==新值，则无需改变值，只改变突出显示的大小
                {
                    // With hp unchanged, only layer 1 moves, to hp plus the new shield, or to
                    // empty when there is no shield.
                    if(sheildValue>0)
                    {
                        bloodLine.SetBarValue(1,(newHp+sheildValue)/maxHp);
                    }
                    else
                    {
                        bloodLine.SetBarValue(1,0f);
                    }
                }
                
            }
            // curHp is written only here because BloodLineAddHp and BloodLineReduceHp start the
            // shield layer from the old curHp.
            curHp=newHp;      //改新值
            sheildValue=newSheildValue;      //改新值
            if(sheildValue>0)
            {
                textHealth.text=((int)curHp).ToString()+"/"+((int)maxHp).ToString()+"+"+((int)sheildValue).ToString();
            }
            else
            {
                textHealth.text=((int)curHp).ToString()+"/"+((int)maxHp).ToString();
            }
            
        }

        /// <summary>
        /// 血条Item增加血量
        /// </summary>
        void BloodLineAddHp(float targetHp,float sheildValue,float duration)
        {
            // When hp grows, layers 0 and 2 jump to the target while layer 3 tweens there over the
            // duration.
            bloodLine.SetBarValue(2,targetHp/maxHp);
            bloodLine.SetBarValue(0,targetHp/maxHp);
            bloodLine.SetBarValueMove(3,targetHp/maxHp,duration);
            if(sheildValue>0)
            {
                // The shield layer is first placed at old hp plus the shield, then tweened to new
                // hp plus the shield.
                bloodLine.SetBarValue(1,(curHp+sheildValue)/maxHp);
                bloodLine.SetBarValueMove(1,(targetHp+sheildValue)/maxHp,duration);
            }
            else
            {
                bloodLine.SetBarValue(1,0f);
            }
        }
        /// <summary>
        /// 血条Item减少血量
        /// </summary>
        void BloodLineReduceHp(float targetHp,float sheildValue,float duration)
        {
            // When hp drops, layers 2 and 3 jump to the target while layer 0 tweens down over the
            // duration.
            bloodLine.SetBarValue(2,targetHp/maxHp);
            bloodLine.SetBarValue(3,targetHp/maxHp);
            bloodLine.SetBarValueMove(0,targetHp/maxHp,duration);
             if(sheildValue>0)
            {
                bloodLine.SetBarValue(1,(curHp+sheildValue)/maxHp);
                bloodLine.SetBarValueMove(1,(targetHp+sheildValue)/maxHp,duration);
            }
            else
            {
                bloodLine.SetBarValue(1,0f);
            }
        }

        /// <summary>
        /// 血条回血方式一，回血超过上限，先将当前血量的长度设为回血后的上限，在回复后的延长，最后偷梁换柱，回到集中模式
        /// </summary>
        void BloodLineAddHpOut(float targetHp,float sheildValue,float duration)
        {
            // Here the scale is hp plus shield instead of maxHp: with target 90 and shield 30,
            // layer 0 is set to 0.75 at once, layers 2 and 3 tween to 0.75, and layer 1 fills the
            // bar. Callers reach this only when that sum exceeds maxHp.
            float totalHp=targetHp+sheildValue;
            bloodLine.SetBarValue(0,targetHp/totalHp);
            bloodLine.SetBarValue(1,1f);
            bloodLine.SetBarValueMove(2,targetHp/totalHp,duration);
            bloodLine.SetBarValueMove(3,targetHp/totalHp,duration);
        }

        #region 小版
        /// <summary>
        /// 展开小buff版
        /// </summary>
        public void DisplaySmallBuff()
        {
            buffBoard.gameObject.SetActive(true);
        }

        /// <summary>
        /// 关闭小buff版
        /// </summary>
        public void HideSmallBuff()
        {
            buffBoard.gameObject.SetActive(false);
        } 

        /// <summary>
        /// 更新buff情况
        /// </summary>
        public void UpdateBuff(List<BuffBase> buffList)
        {
            // Icon cells are pooled: created only when the list is longer than ever before, then
            // reused.
            for (int i = 0; i < buffList.Count; i++)
            {
                if(i>=buffCellList.Count)
                {
                    buffCellList.Add(Instantiate<RectTransform>(tempBuffIcon,rootBuff));
                    
                }
                buffCellList[i].gameObject.SetActive(true);
                string buffIconStr;
                Color txtColor,bgColor;
                int turn;
                // Each buff supplies its icon text, background colour, text colour and a turn
                // count, and the count is shown as a plain number.
                buffList[i].GetDisplayData(out buffIconStr,out bgColor,out txtColor,out turn);
                Text txtIcon=buffCellList[i].Find("textIcon").GetComponent<Text>();
                txtIcon.text=buffIconStr;
                txtIcon.color=txtColor;
                buffCellList[i].Find("bg_1").GetComponent<Image>().color=bgColor;
                

                buffCellList[i].Find("textTime").GetComponent<Text>().text=turn.ToString();
            }

            //隐藏多余caelist中
            for (int i = buffList.Count; i < buffCellList.Count; i++)
            {
                buffCellList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 展现姓名
        /// </summary>
        public void DisplayNameBoard()
        {
            nameBoard.gameObject.SetActive(true);
        }
        /// <summary>
        /// 隐藏姓名
        /// </summary>
        public void HideNameBoard()
        {
            nameBoard.gameObject.SetActive(false);
        }

        /// <summary>
        /// 展现血量数字
        /// </summary>
        public void DisplayHealthNumberBoard()
        {
            healthBoard.gameObject.SetActive(true);
        }
        /// <summary>
        /// 隐藏血量数字
        /// </summary>
        public void HideHealthNumberBoard()
        {
            healthBoard.gameObject.SetActive(false);
        }

        #endregion
    }
}

/*
 * A stack of bar Images under rootBar, each showing progress as the x of its anchorMax (0 to 1),
 * set at once or tweened with DOTween's DOAnchorMax. Init finds tempBar and rootBar by child name
 * and fills barList with rootBar's children in sibling order, so a layer's index is its sibling
 * position. The setters ignore an index at or past the count, or a layer without an Image. AddBar
 * and DeltBar keep barList and the children in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Alchemy
{
    /// <summary>
    /// 多段进度条组件，根据血量进度在不同长度下层次叠加最小伸缩动画
    /// 需要注意滑动条只设置向右渐变
    /// </summary>
    public class UIMultiSlider : MonoBehaviour
    {
        public RectTransform rootBar;  //血条根节点
        public RectTransform tempBar;  //设计时的预设模板，要求罗列出应该的进度层
        public List<Image> barList;     //进度条队列

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Init replaces barList, so Inspector entries are dropped and rebuilt from the
            // hierarchy.
            barList=new List<Image>();
            InitRectTrans();
            InitBars();
        }

        #region 改变BarValue
        /// <summary>
        /// 设置某层到进度值
        /// </summary>
        public void SetBarValue(int index,float progressValue)
        {
            if(index>=barList.Count||barList[index]==null)
            {
                return;
            }
            // Only the x of anchorMax changes; the y stays 1, so the bar keeps its full height.
            barList[index].rectTransform.anchorMax=new Vector2(progressValue,1);
        }

        /// <summary>
        /// 动画移动某层到目标进度值
        /// </summary>
        public void SetBarValueMove(int index,float targetValue,float duration)
        {
            if(index>=barList.Count||barList[index]==null)
            {
                return;
            }
            // The false argument turns off DOTween's snapping to whole values, which fractional
            // progress values need.
            barList[index].rectTransform.DOAnchorMax(new Vector2(targetValue,1),duration,false);
        }

        /// <summary>
        /// 获取某层到进度值
        /// </summary>
        public float GetBarValue(int index)
        {
            return 0f;
        }
        #endregion
        #region 增删某进度层

        /// <summary>
        /// 初始化获取模板下的每一个层级
        /// </summary>
        public void InitBars()
        {
            for (int i = 0; i < rootBar.childCount; i++)
            {
                barList.Add(rootBar.GetChild(i).GetComponent<Image>());
            }
        }

        /// <summary>
        /// 删除某进度层
        /// </summary>
        public void DeltBar(int index)
        {

            // The child at index is destroyed at once, so barList and the children stay aligned
            // only while the list still mirrors sibling order.
            DestroyImmediate(rootBar.GetChild(index).GetComponent<Image>().gameObject);
            barList.RemoveAt(index);
        }

        /// <summary>
        /// 添加进度层
        /// </summary>
        public void AddBar()
        {
            // The clone is activated because the template itself may be kept hidden.
            Image newBar=Instantiate(tempBar,rootBar).GetComponent<Image>();
            newBar.gameObject.SetActive(true);
            barList.Add(newBar);
        }
        /// <summary>
        /// 初始化部分节点的获取
        /// </summary>
        void InitRectTrans()
        {
            #region 图片获取和初始化
            // transform.Find searches direct children by name and overwrites any references set in
            // the Inspector.
            tempBar=transform.Find("tempBar").GetComponent<RectTransform>();
            rootBar=transform.Find("rootBar").GetComponent<RectTransform>();
            #endregion
        }


        #endregion
    }
}

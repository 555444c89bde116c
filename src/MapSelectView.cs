/*
 * Lets the player pick an unlocked region and a start point within it, then begins exploration
 * from that point. InitViewLogic must run once first: it creates the cell pool, hides the template
 * and the scroll list, and wires the four buttons. OpenView picks the first unlocked region and
 * that region's first point as defaults and shows them. The region and district buttons fill one
 * shared scroll list of reused cells, and picking a cell updates curRegion and curStartPoint and
 * refreshes the labels. Confirming passes curStartPoint to ExplorationSystem.StartExploration. The
 * background button closes the list if it is open, otherwise the whole view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Alchemy
{
    /// <summary>
    /// 选地图的View
    /// 从已解锁的地图(已解锁地图,ExplorationSystem.Instance.UnlockDistrictDict[curRegion])中,选一个作为起始点开始探索
    /// </summary>
    public class MapSelectView : MonoBehaviour
    {
        #region public
        public Button btnStartExploation;            //确定开始探索按钮
        public Text textRegionName;                  //起始区
        public Button btnRegion;                     //选择起始区按钮
        public Text textDistrictName;                //起始点
        public Button btnDistrict;                   //选择起始点按钮
        public Text textDescription;                 //描述文字
        public ScrollRect scrollSelect;              //选项滚动框(起始区或起始点)
        public RectTransform tempCell;               //列表的模板
        public Button btnBG;                         //关闭界面按钮
        public HelpView helpView;                    //帮助画面

        #endregion
        /// <summary>UI界面初始化</summary>
        public void InitViewLogic()
        {
            // InitData must come before either list opens, since both lists add cells to
            // selectCellList.
            InitData();
            FormatView();
            InitEvent();
        }

        /// <summary>
        /// 初始化界面数据
        /// </summary>
        void InitData()
        {
            selectCellList=new List<RectTransform>();
        }

        /// <summary>
        /// 初始化美术界面画面
        /// </summary>
        void FormatView()
        {
            // The template is only cloned, never shown itself, so hiding it keeps it out of the
            // list.
            tempCell.gameObject.SetActive(false);
            scrollSelect.gameObject.SetActive(false);
            helpView.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// 初始化事件注册
        /// </summary>
        void InitEvent()
        {
            btnStartExploation.onClick.AddListener(ConfirmSelectMap);
            btnBG.onClick.AddListener(OnClickBG);
            btnRegion.onClick.AddListener(OpenSelectRegion);
            btnDistrict.onClick.AddListener(OpenSelectDistrict);
        }

        #region 用户按什么按钮
        /// <summary>
        /// 显示界面
        /// </summary>
        public void OpenView()
        {
            gameObject.SetActive(true);
            scrollSelect.gameObject.SetActive(false);
            // InitDefaultStartPoint closes the view when no region is unlocked; there is then no
            // start point to show.
            InitDefaultStartPoint();
            if (selectableRegions.Count > 0)
            {
                UpdateSelectStartPoint();
            }
            // The event check runs even when InitDefaultStartPoint has just closed the view.
            GameEventSystem.Instance.CheckGameEvent(GameEventTriggerEnum.OpenMapSelect);
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        public void CloseView()
        {
            gameObject.SetActive(false);
            
        }

        //确定开始探索
        void ConfirmSelectMap()
        {
            ExplorationSystem.Instance.StartExploration(curStartPoint);
        }
        #endregion


        #region 解锁的起始点
        //默认的起始点
        ExplorationSystem.RegionEnum curRegion;    //当前的起始区
        MapStartPoint curStartPoint;               //当前的起始点

        //选项列表
        List<RectTransform> selectCellList;

        /// <summary>
        /// 初始化这次一集的起始点
        /// </summary>
        void InitDefaultStartPoint()
        {
            // Regions follow the dictionary's key enumeration order, so that order decides which
            // region is the default.
            selectableRegions = new List<ExplorationSystem.RegionEnum>(ExplorationSystem.Instance.UnlockDistrictDict.Keys);
            if(selectableRegions.Count<=0)
            {
                CloseView();
                return;
            }
            curRegion=selectableRegions[0];
            // Each unlocked region's list must hold at least one start point; an empty list makes
            // index 0 throw.
            curStartPoint=ExplorationSystem.Instance.UnlockDistrictDict[curRegion][0];
        }

        void UpdateSelectStartPoint()
        {
            textRegionName.text=ExplorationSystem.RegionWord[curRegion];
            // DistrictConfigDict must contain the point's districtID, or the lookup throws.
            ConfigDistrict config=ExplorationSystem.Instance.DistrictConfigDict[curStartPoint.districtID];
            string dname = config.districtName;
            // For example, a district name with startDistance 3 shows as the name followed by
            // "·3里"; zero or less shows the bare name.
            if(curStartPoint.startDistance>0)
            {
                dname+="·"+curStartPoint.startDistance.ToString()+"里";
            }
            textDistrictName.text=dname;
            textDescription.text=config.description;
        }
        #endregion

        #region 选择起始区
        bool isSelecting;
        List<ExplorationSystem.RegionEnum> selectableRegions;  //所有可以选的起始区
        void OpenSelectRegion()
        {
            isSelecting=true;
            scrollSelect.gameObject.SetActive(true);
            // The region and district lists share one pool, which only grows, so it ends up as
            // large as the longest list shown.
            for (int i = 0; i < selectableRegions.Count; i++)
            {
                if(i>=selectCellList.Count)
                {
                    // Clones are parented under the scroll content; a clone of the hidden template
                    // starts inactive, which is why each cell is activated below.
                    selectCellList.Add(Instantiate<RectTransform>(tempCell,scrollSelect.content));
                }
                selectCellList[i].gameObject.SetActive(true);
                Text t=selectCellList[i].Find("textName").GetComponent<Text>();
                t.text=ExplorationSystem.RegionWord[selectableRegions[i]];
                // Font size is set on every fill because the same cells show districts at size 40.
                t.fontSize=60;
                // The district list turns the temporary tag on, so region cells turn it off again.
                selectCellList[i].Find("textTemporary").GetComponent<Text>().gameObject.SetActive(false);
                Button btnAllStart=selectCellList[i].Find("btnBoard").GetComponent<Button>();
                // A C# for loop shares one variable across iterations, so the lambda captures this
                // copy; capturing i directly would hand every button the final value.
                int index=i;
                // Clearing first stops a reused cell from also calling the handler of the list it
                // showed before.
                btnAllStart.onClick.RemoveAllListeners();
                btnAllStart.onClick.AddListener(()=>{SelectRegion(index);});
            }
            //隐藏多余的
            for (int i = selectableRegions.Count; i < selectCellList.Count; i++)
            {
                selectCellList[i].gameObject.SetActive(false);
            }
        }

        void OpenSelectDistrict()
        {
            isSelecting=true;
            scrollSelect.gameObject.SetActive(true);
            List<MapStartPoint> districtList=ExplorationSystem.Instance.UnlockDistrictDict[curRegion];
            // List.Sort reorders the list held in UnlockDistrictDict itself, so the positions
            // shown here match the indices SelectDistrict later reads from that same list; it
            // needs MapStartPoint to be comparable or it throws.
            districtList.Sort();
            for (int i = 0; i < districtList.Count; i++)
            {
                MapStartPoint districtData=districtList[i];
                if(i>=selectCellList.Count)
                {
                    selectCellList.Add(Instantiate<RectTransform>(tempCell,scrollSelect.content));
                }
                selectCellList[i].gameObject.SetActive(true);
                ConfigDistrict districtConfig = ExplorationSystem.Instance.DistrictConfigDict[districtData.districtID];
                Text tName = selectCellList[i].Find("textName").GetComponent<Text>();
                string dname = districtConfig.districtName;
                if(districtData.startDistance>0)
                {
                    dname+="·"+districtData.startDistance.ToString()+"里";
                }
                tName.text=dname;
                tName.fontSize=40;
                Text tTemporary = selectCellList[i].Find("textTemporary").GetComponent<Text>();
                tTemporary.gameObject.SetActive(true);
                // Each district cell is tagged as temporary or permanent from isTemporary.
                if(districtData.isTemporary)
                {
                    tTemporary.text="【临时】";
                }
                else
                {
                    tTemporary.text="【永久】";
                }
                Button btnAllStart=selectCellList[i].Find("btnBoard").GetComponent<Button>();
                int index=i;
                btnAllStart.onClick.RemoveAllListeners();
                btnAllStart.onClick.AddListener(()=>{SelectDistrict(index);});
            }
            //隐藏多余的
            for (int i = districtList.Count; i < selectCellList.Count; i++)
            {
                selectCellList[i].gameObject.SetActive(false);
            }
        }

        //暂时关闭选择
        void CloseSelect()
        {
            isSelecting=false;
            scrollSelect.gameObject.SetActive(false);
            
        }

        //背景点击方法，如果在选择，则关闭选择，如果不在选择，则关闭界面
        void OnClickBG()
        {
            if(isSelecting)
            {
                CloseSelect();
            }
            else
            {
                CloseView();
            }
        }

        void SelectRegion(int regionIndex)
        {
            curRegion=selectableRegions[regionIndex];
            // Changing region always resets the start point to index 0 of that region's list,
            // which is the lowest point if the list was sorted earlier.
            curStartPoint=ExplorationSystem.Instance.UnlockDistrictDict[curRegion][0];
            CloseSelect();
            UpdateSelectStartPoint();
        }

        void SelectDistrict(int districtIndex)
        {
            // districtIndex is the position in the list as it was when OpenSelectDistrict filled
            // the cells.
            curStartPoint=ExplorationSystem.Instance.UnlockDistrictDict[curRegion][districtIndex];
            CloseSelect();
            UpdateSelectStartPoint();
        }
        #endregion
        #region 外部调用方法
        /// <summary>
        /// 外部调用
        /// </summary>
        /// <param name="mapStartPoint">要选中的起始点</param>
        public void SelectDistrict(MapStartPoint mapStartPoint)
        {
            // The region is taken from the point itself, so both labels follow the given point.
            curRegion=mapStartPoint.GetRegion();
            curStartPoint=mapStartPoint;
            CloseSelect();
            UpdateSelectStartPoint();
        }
        #endregion


    }
}

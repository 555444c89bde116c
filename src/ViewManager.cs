/*
 * Holds the main scene's top-level views and switches between them. Awake publishes this object
 * through the static Instance, and Start initialises every view, shows the tip view, hides the
 * conversation view, opens the begin view and calls its GameStart. Each Open method hides the six
 * main views, activates one, and then calls that view's OpenView. HideAllView never touches the
 * tip and conversation views, so they stay as they are over whichever main view is open.
 */
using UnityEngine;

namespace Alchemy
{
    /// <summary>
    /// 界面管理器(仅在主场景)
    /// </summary>
    public class ViewManager : MonoBehaviour
    {
        public static ViewManager Instance;

        #region 总界面 

        /// <summary>开始界面</summary>
        public BeginView beginView;

        /// <summary>炼金主界面</summary>
        public AlchemyMainView alchemyView;

        /// <summary>总背包界面</summary>
        public TotalBagView totalBagView;

        /// <summary>冒险者界面</summary>
        public AdventurerView adventurerView;
        
        /// <summary>探索地图界面</summary>
        public ExplorationMapView explorationMapView;


        /// <summary>提示界面</summary>
        public TipView tipView;

        /// <summary>角色信息界面</summary>
        public CharacterInfomationView characterInfomationView;

        /// <summary>角色对话界面</summary>
        public ConversationView conversationView;
        #endregion
        private void Awake()
        {
            // Awake runs before any Start in the same scene load, so other scripts can read
            // Instance from their Start onward; a second ViewManager would replace it.
            Instance=this;
        }

        void Start()
        {
            InitAllView();
        }
       
        //初始化所有View
        void InitAllView()
        {
            // Every view is initialised before OpenBeginView hides them, since InitViewLogic is a
            // plain call and works on inactive objects too.
            beginView.InitViewLogic();
            alchemyView.InitViewLogic();
            totalBagView.InitViewLogic();
            adventurerView.InitViewLogic();
            explorationMapView.InitViewLogic();
            tipView.InitViewLogic();
            // The tip view is made visible here once, because HideAllView never hides it.
            tipView.gameObject.SetActive(true);
            characterInfomationView.InitViewLogic();
            conversationView.InitViewLogic();
            conversationView.gameObject.SetActive(false);
            OpenBeginView();
            // GameStart runs only after the begin view is active and every other main view is
            // hidden.
            beginView.GameStart();
        }

        //隐藏所有主界面
        void HideAllView()
        {
            beginView.gameObject.SetActive(false);
            alchemyView.gameObject.SetActive(false);
            totalBagView.gameObject.SetActive(false);
            adventurerView.gameObject.SetActive(false);
            explorationMapView.gameObject.SetActive(false);
            characterInfomationView.gameObject.SetActive(false);
        }

        #region 总界面打开函数
        /// <summary>
        /// 打开开始界面
        /// </summary>
        public void OpenBeginView()
        {
            HideAllView();
            beginView.gameObject.SetActive(true);
        }

        /// <summary>
        /// 打开背包界面
        /// </summary>
        public void OpenTotalBagView()
        {
            HideAllView();
            // Each view is activated before its OpenView runs, so OpenView always works on an
            // active object.
            totalBagView.gameObject.SetActive(true);
            totalBagView.OpenView();
        }

        /// <summary>
        /// 打开炼金界面
        /// </summary>
        public void OpenAlchemyMainView()
        {
            HideAllView();
            alchemyView.gameObject.SetActive(true);
            alchemyView.OpenView();
        }

        /// <summary>
        /// 打开冒险者界面
        /// </summary>
        public void OpenAdventurerView()
        {
            HideAllView();
            adventurerView.gameObject.SetActive(true);
            adventurerView.OpenView();
        }

        /// <summary>
        /// 打开探索地图界面
        /// </summary>
        public void OpenExplorationMapView()
        {
            HideAllView();
            explorationMapView.gameObject.SetActive(true);
            explorationMapView.OpenView();
        }
        #endregion
    }
}

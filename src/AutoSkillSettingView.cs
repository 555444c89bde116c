/*
 * Lets the player arrange each adventurer's auto-release skills in a row of up to six slots. From
 * this view they can set each skill's priority colour, remove skills, add skills from the
 * adventurer's releasable skills, and reorder skills by dragging sideways. The skill tables and
 * priorities live in BattleSystem.Instance, and this class only keeps UI caches: skill to cell,
 * adventurer to row root and row index, how many cells each row holds, and each skill's slot
 * index. InitViewLogic must run once before OpenView, because it creates those dictionaries and
 * the slot position map. OpenView rebuilds the rows from BattleSystem, and CloseView hides the
 * cells and returns them to a pool. A drag runs through BeginDragAutoSkill, then repeated DragMove
 * calls that swap neighbours through ExchangeSkill, then EndDragAutoSkill, which snaps the cell
 * into its final slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Linq;
using UnityEngine.Events;

namespace Alchemy
{
    //自动技能释放设置界面
    public class AutoSkillSettingView : MonoBehaviour
    {
        public RectTransform rootAutoSkill;     //自动技能释放设置根节点
        public RectTransform rootSelect;        //技能选择父节点
        public ScrollRect scrollAutoSkillSelect;    //技能选择列表
        public RectTransform rootPrioritySelecting;    //技能优先级设置窗口
        public RectTransform tempSkill;
        public RectTransform tempAutoSkill;
        public Button btnSelectBG;              //选择背景按钮
        public Button btnTotalBG;               //总背景按钮
        public Text textTip;                    //提示
        public Button btnSwitch;                //手动/自动释放技能开关
        public UnityAction CloseViewCB;         //自动释放技能设置界面关闭回调

        /// <summary>
        /// Keyed by the SkillData object itself, so one skill has at most one equipped cell in the
        /// whole view, whichever row it sits in.
        /// </summary>
        private Dictionary<SkillData, RectTransform> autoSkillCellDict;             //已装备的自动释放技能Cell缓存
        private Dictionary<Adventurer, RectTransform> autoSkillRootDict;            //冒险者的自动释放技能list中的根节点Transform
        /// <summary>
        /// Hidden cells kept for reuse. CloseView and RemoveAutoSkill push cells here, and
        /// AddAutoSkill pops them before it instantiates any new one.
        /// </summary>
        private Stack<RectTransform> skillCellPool;                                 //技能信息池
        /// <summary>
        /// Outer index is the row (0 to 2) and inner index is the slot (0 to 5). Each entry is a
        /// world position filled by UpdatePosMap.
        /// </summary>
        private List<List<Vector3>> autoSkillPosMap;                                //技能槽的位置映射表
        private Dictionary<Adventurer, List<SkillData>> releasableSkillDict;        //冒险者全部可释放技能列表,为了优先显示还没装备的技能
        private Dictionary<Adventurer, int> adventurerLineIndex;                //冒险者对应技能槽行数
        private Dictionary<SkillData, int> skillDataCellIndex;                  //技能对应技能槽中第几个

        /// <summary>
        /// Keyed by row index. It counts the cells placed in that row, so it is both the slot the
        /// next added cell takes and one past the last occupied slot.
        /// </summary>
        private Dictionary<int, int> cellNextIndex;                                 //技能槽中下一个可以出现的技能
        /// <summary>
        /// Grows only. Cells are reused by index each time the selection popup opens, and the ones
        /// past the current count are hidden.
        /// </summary>
        private List<RectTransform> autoSkillSelectCellList;                        //可装备的技能池
        
        private float dragPosY;                                                     //拖拽的技能cell所对应的Y坐标
        private float minDragPosX, maxDragPosX;                                     //拖拽边界
        /// <summary>
        /// Row of the drag in progress, set in BeginDragAutoSkill and read by DragMove and
        /// ExchangeSkill.
        /// </summary>
        private int lineIndex;
        /// <summary>
        /// Current slot of the dragged skill, which changes every time ExchangeSkill swaps it with
        /// a neighbour.
        /// </summary>
        private int dragCellIndex;
        /// <summary>
        /// World distance between slot centres, used both to lay out the slots and to decide when a
        /// dragged cell crosses into a neighbour's slot.
        /// </summary>
        private float autoSkillDeltPosX = 72.5f;                                    //两个技能槽中心的横向间距
        private RectTransform dragSkillCell = null;                                 //拖拽的技能Cell的Transform引用，因为它会被加入对应冒险者的根节点，所以需要缓存引用方便以后再往回放
        private Adventurer curDragAdventurer;                                       //当前选择的冒险者
        private SkillData curDragSkill;                                             //当前选择的技能
        private bool onDragSkill;                                                   //当前处于拖拽状态
        
        
        
        
        /// <summary>
        /// Any priority value missing from this table makes the colour lookups in AddAutoSkill and
        /// UpdateSkillPriorityColor throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<BattleSystem.SkillPriorityEnum, Color> priorityColorDict = new Dictionary<BattleSystem.SkillPriorityEnum, Color>()
        {
            {BattleSystem.SkillPriorityEnum.Positive , new Color32(86,140,88,255)},
            {BattleSystem.SkillPriorityEnum.Passive, new Color32(80,105,149,255)},
            {BattleSystem.SkillPriorityEnum.Mandatory, new Color32(156,72,54,255)}
        };        //自动释放技能类型对应的颜色列表

        #region 程序初始化
        /// <summary>
        /// InitData must come first because every other step reads the dictionaries it creates.
        /// UpdatePosMap takes the row roots' current world positions, so the slot positions match
        /// the layout as it stands at this call.
        /// </summary>
        public void InitViewLogic()
        {
            this.InitData();
            this.InitEvent();
            this.FormatView();
            UpdatePosMap();
        }

        private void InitData()
        {
            autoSkillCellDict = new Dictionary<SkillData, RectTransform>();
            autoSkillRootDict = new Dictionary<Adventurer, RectTransform>();
            skillCellPool = new Stack<RectTransform>();
            autoSkillPosMap = new List<List<Vector3>>();
            releasableSkillDict = new Dictionary<Adventurer, List<SkillData>>();
            autoSkillSelectCellList = new List<RectTransform>();
            adventurerLineIndex = new Dictionary<Adventurer, int>();
            cellNextIndex = new Dictionary<int, int>();
            skillDataCellIndex = new Dictionary<SkillData, int>();
        }

        private void InitEvent()
        {
            btnSelectBG.onClick.AddListener(delegate()
            {
                // Both popups, the priority buttons and the skill list, sit under rootSelect, so
                // tapping this background dismisses whichever one is open.
                rootSelect.gameObject.SetActive(false);
            });
            
            btnTotalBG.onClick.AddListener(delegate()
            {
                this.CloseView();
            });
            
            btnSwitch.onClick.AddListener(delegate()
            {
                // Flips the global flag in BattleSystem first, then rebuilds the button labels
                // from that new value.
                BattleSystem.Instance.SwitchSkillAutoRelease();
                UpdateSwitch();
            });
        }

        private void FormatView()
        {
            tempSkill.gameObject.SetActive(false);
            tempAutoSkill.gameObject.SetActive(false);
        }
        
        public void OpenView()
        {
            this.gameObject.SetActive(true);
            // Hides any popup left open from the previous session before the rows are rebuilt.
            rootSelect.gameObject.SetActive(false);
            this.InitAutoSkillList();
            UpdateSwitch();
        }

        public void CloseView()
        {
            this.gameObject.SetActive(false);
            // Cells stay parented under their old rows while pooled. AddAutoSkill reparents each
            // one when it is reused.
            foreach (var skillCell in autoSkillCellDict.Values)
            {
                skillCell.gameObject.SetActive(false);
                skillCellPool.Push(skillCell);
            }
            autoSkillCellDict.Clear();
            // The callback runs only after the cells are pooled and the cache is cleared.
            if(CloseViewCB != null)
                CloseViewCB();
        }

        public void SetTotalBG(bool needTotalBg)
        {
            btnTotalBG.gameObject.SetActive(needTotalBg);
            Image bg01 = rootAutoSkill.Find("bg01").GetComponent<Image>();
            Image bg02 = rootAutoSkill.Find("bg02").GetComponent<Image>();
            bg01.gameObject.SetActive(needTotalBg);
            bg02.gameObject.SetActive(needTotalBg);
        }

        public void SetTip(string word)
        {
            textTip.text = word;
        }

        /// <summary>
        /// For each of the three rows, the slots are centred on that row's root. The first slot
        /// starts 2.5 gaps left of the root, and each later slot adds one gap. With a root x of
        /// 500, the six slots land at 318.75, 391.25, 463.75, 536.25, 608.75 and 681.25. Existing
        /// lists are cleared so a repeat call does not append past six entries.
        /// </summary>
        private void UpdatePosMap()
        {
            for (int i = 0; i < 3; i++)
            {
                if (i >= autoSkillPosMap.Count)
                {
                    autoSkillPosMap.Add(new List<Vector3>());
                }
                else
                {
                    autoSkillPosMap[i].Clear();
                }

                // Row i is child i + 2 of rootAutoSkill, the same offset InitAutoSkillList uses.
                RectTransform root = rootAutoSkill.GetChild(i + 2).Find("root").GetComponent<RectTransform>();
                
                float posX = root.position.x - autoSkillDeltPosX * 2.5f;
                float posY = root.position.y;

                for (int j = 0; j < 6; j++)
                {
                    autoSkillPosMap[i].Add(new Vector3(posX, posY));
                    posX += autoSkillDeltPosX;
                }
            }
        }
        #endregion

        #region 装备技能槽
        /// <summary>
        /// 技能UI
        /// </summary>
        /// 技能背景色
        /// 技能名
        /// ----
        /// 绑定到adventurer的哪个技能槽上
        /// ---
        /// 长按的时候，拿起来
        
        public void InitAutoSkillList()
        {
            // Each adventurer takes the next row in the order the table's keys are enumerated, and
            // that row index drives both the row UI and the slot positions.
            var adventurerAutoSkillDict = BattleSystem.Instance.adventurersAutoSkillTables;

            int index = 0;
            
            autoSkillCellDict.Clear();
            autoSkillRootDict.Clear();
            releasableSkillDict.Clear();
            foreach (var adventurer in adventurerAutoSkillDict.Keys)
            {
                var skillList = adventurerAutoSkillDict[adventurer];
                var skillLine = rootAutoSkill.GetChild(index + 2).GetComponent<RectTransform>();
                var root = skillLine.Find("root").GetComponent<RectTransform>();    //技能框节点
                autoSkillRootDict[adventurer] = root;
                adventurerLineIndex[adventurer] = index;
                // Resets the row counter before its skills are re-added, so the first skill lands
                // in slot 0 again.
                cellNextIndex[index] = 0;
                for (int j = 0; j < skillList.Count; j++)
                {
                    // Skills are placed in table order, so each skill's slot index equals its
                    // index in the BattleSystem list.
                    AddAutoSkill(adventurer, skillList[j]);
                }
                
                //可释放技能列表
                releasableSkillDict[adventurer] = new List<SkillData>();
                // Built from adventurer.skillList filtered by IsSkillReleasable.
                // OpenAutoSkillSelectView shows this list.
                for (int j = 0; j < adventurer.skillList.Count; j++)
                {
                    if(adventurer.skillList[j].IsSkillReleasable())
                        releasableSkillDict[adventurer].Add(adventurer.skillList[j]);
                }
                
                skillLine.Find("textCharacterName").GetComponent<Text>().text = adventurer.charName;
                Button btnAdd = skillLine.Find("btnAdd").GetComponent<Button>();
                // Old listeners are removed so reopening the view does not stack handlers. The
                // closure captures this adventurer and this button.
                btnAdd.onClick.RemoveAllListeners();
                btnAdd.onClick.AddListener(delegate()
                {
                    OnClickAddAutoSkill(adventurer, btnAdd);
                });
                
                index++;
            }
        }

        /// <summary>
        /// 增加一个自动技能
        /// </summary>
        private void AddAutoSkill(Adventurer adventurer, SkillData skill)
        {
            //获取skillCell技能UI节点
            if (skillCellPool.Count > 0)
            {
                // A pooled cell may come from any row, so it is moved under this adventurer's row
                // root. Its position is set further down.
                autoSkillCellDict[skill] = skillCellPool.Pop();
                autoSkillCellDict[skill].SetParent(autoSkillRootDict[adventurer]);
            }
            else
            {
                autoSkillCellDict[skill] = Instantiate(tempAutoSkill, autoSkillRootDict[adventurer]);
            }

            RectTransform go = autoSkillCellDict[skill];
            go.gameObject.SetActive(true);
            
            //赋值
            Image priorityColor = go.Find("priorityColor").GetComponent<Image>();   //颜色表明技能type
            Image bg01 = go.Find("bg01").GetComponent<Image>();   //背景颜色表明技能属性
            Text textName = go.Find("textName").GetComponent<Text>();   //显示名称简称
            UIDragBoard board = go.Find("btn").GetComponent<UIDragBoard>();
            // The skill must have an entry in BattleSystem.Instance.skillPriorityDict, otherwise
            // this lookup throws.
            priorityColor.color = priorityColorDict[BattleSystem.Instance.skillPriorityDict[skill]];
            bg01.color = skill.GetIconColor();
            textName.text = skill.GetShortName();

            //加入配置列表
            var lineIndex = adventurerLineIndex[adventurer];
            // The slot is the row's current count. In a row that already holds two cells, the new
            // cell takes slot 2, moves to autoSkillPosMap[row][2], and the counter becomes 3.
            var index = cellNextIndex[lineIndex];
            skillDataCellIndex[skill] = index;
            go.position = autoSkillPosMap[lineIndex][index];
            cellNextIndex[lineIndex] += 1;

            // These callbacks are assigned rather than added. A pooled cell therefore drops the
            // callbacks bound to the skill it showed before.
            board.beginDragCB = delegate(PointerEventData e)
            {
                BeginDragAutoSkill(skill, adventurer);
            };
            board.endDragCB = delegate(PointerEventData e)
            {
                EndDragAutoSkill(skill, adventurer);
            };

            board.clickCB = delegate(PointerEventData e)
            {
                OnClickAutoSkill(skill, adventurer);
            };

            // The add button shows only while the adventurer's table holds fewer than six skills,
            // which matches the six slots per row.
            if (BattleSystem.Instance.adventurersAutoSkillTables[adventurer].Count >= 6)
            {
                autoSkillRootDict[adventurer].parent.Find("btnAdd").gameObject.SetActive(false);
            }
            else
            {
                autoSkillRootDict[adventurer].parent.Find("btnAdd").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 点击一个技能
        /// </summary>
        private void OnClickAutoSkill(SkillData skill, Adventurer adventurer)
        {
            OpenSkillPriorityView(skill, adventurer);
        }

        private void OnClickAddAutoSkill(Adventurer adventurer, Button btn)
        {
            OpenAutoSkillSelectView(adventurer, btn);
        }
        #endregion

        #region 技能属性类型
        
        private void OpenSkillPriorityView(SkillData skillData, Adventurer adventurer)
        {
            // Ignored while a drag is active; onDragSkill is true between BeginDragAutoSkill and
            // EndDragAutoSkill.
            if(onDragSkill)
                return;
            rootSelect.gameObject.SetActive(true);
            scrollAutoSkillSelect.gameObject.SetActive(false);
            rootPrioritySelecting.gameObject.SetActive(true);

            // The popup opens offset (30, 20) in world units from the clicked cell. Child 0 sets
            // Mandatory, child 1 Positive, child 2 Passive, and child 3 removes the skill.
            // Listeners are replaced on each open, so the buttons act only on the skill clicked
            // last.
            rootPrioritySelecting.position = autoSkillCellDict[skillData].position + new Vector3(30f, 20f);
            Button btn0 = rootPrioritySelecting.GetChild(0).GetComponent<Button>();
            btn0.onClick.RemoveAllListeners();
            btn0.onClick.AddListener(delegate()
            {
                ChangePriority(skillData, BattleSystem.SkillPriorityEnum.Mandatory);
            });
            Button btn1 = rootPrioritySelecting.GetChild(1).GetComponent<Button>();
            btn1.onClick.RemoveAllListeners();
            btn1.onClick.AddListener(delegate()
            {
                ChangePriority(skillData, BattleSystem.SkillPriorityEnum.Positive);
            });
            Button btn2 = rootPrioritySelecting.GetChild(2).GetComponent<Button>();
            btn2.onClick.RemoveAllListeners();
            btn2.onClick.AddListener(delegate()
            {
                ChangePriority(skillData, BattleSystem.SkillPriorityEnum.Passive);
            });
            Button btn3 = rootPrioritySelecting.GetChild(3).GetComponent<Button>();
            btn3.onClick.RemoveAllListeners();
            btn3.onClick.AddListener(delegate()
            {
                RemoveAutoSkill(skillData, adventurer);
            });
        }

        private void UpdateSkillPriorityColor()
        {
            foreach (var skillData in autoSkillCellDict.Keys)
            {
                UpdateSkillPriorityColor(skillData);
            }
        }

        private void UpdateSkillPriorityColor(SkillData skillData)
        {
            Image priorityColor = autoSkillCellDict[skillData].Find("priorityColor").GetComponent<Image>();   //颜色表明技能type
            priorityColor.color = priorityColorDict[BattleSystem.Instance.skillPriorityDict[skillData]];
        }
        
        private void ChangePriority(SkillData skillData, BattleSystem.SkillPriorityEnum skillPriority)
        {
            // BattleSystem is updated first, so the colour lookup that follows reads the new
            // priority.
            BattleSystem.Instance.ChangePriority(skillData, skillPriority);
            UpdateSkillPriorityColor(skillData);
            rootSelect.gameObject.SetActive(false);
        }

        #endregion

        #region 删除技能
        private void RemoveAutoSkill(SkillData skillData, Adventurer adventurer)
        {
            // BattleSystem drops the skill first, so the remaining list is what the re-layout
            // below iterates.
            BattleSystem.Instance.RemoveAutoSkill(adventurer, skillData);
            skillCellPool.Push(autoSkillCellDict[skillData]);
            autoSkillCellDict[skillData].gameObject.SetActive(false);
            autoSkillCellDict.Remove(skillData);
            rootSelect.gameObject.SetActive(false);
            
            //重新排列技能槽位置
            cellNextIndex[adventurerLineIndex[adventurer]] -= 1;
            // Clamps the row counter so it never goes below zero.
            if (cellNextIndex[adventurerLineIndex[adventurer]] < 0)
            {
                cellNextIndex[adventurerLineIndex[adventurer]] = 0;
            }

            // Every remaining skill takes its list index as its slot and tweens there over 0.3 s.
            // If a row holds A, B and C and B is removed, the counter goes from 3 to 2, A stays in
            // slot 0, and C slides to slot 1.
            var skillList = BattleSystem.Instance.adventurersAutoSkillTables[adventurer];
            for (int i = 0; i < skillList.Count; i++)
            {
                var skill = skillList[i];
                skillDataCellIndex[skill] = i;
                //放置技能ICON动画
                autoSkillCellDict[skill].DOMove(autoSkillPosMap[adventurerLineIndex[adventurer]][i],0.3f);
            }
        }

        #endregion

        #region 打开添加技能界面
        
        private void OpenAutoSkillSelectView(Adventurer adventurer, Button addBtn)
        {
            rootSelect.gameObject.SetActive(true);
            rootPrioritySelecting.gameObject.SetActive(false);
            scrollAutoSkillSelect.gameObject.SetActive(true);
            // The skill list opens offset (60, 35) from the add button that was pressed.
            scrollAutoSkillSelect.transform.position = addBtn.transform.position + new Vector3(60f, 35f);
            for (int i = 0; i < releasableSkillDict[adventurer].Count; i++)
            {
                if (i >= autoSkillSelectCellList.Count)
                {
                    // A new cell is created only when this adventurer has more releasable skills
                    // than any earlier opening needed. If the first opening showed four and a
                    // later one shows two, cells 0 and 1 are reused and cells 2 and 3 are hidden.
                    autoSkillSelectCellList.Add(Instantiate(tempSkill, scrollAutoSkillSelect.content));
                }
                var go = autoSkillSelectCellList[i];
                var skill = releasableSkillDict[adventurer][i];
                go.gameObject.SetActive(true);
                var bg01 = go.Find("bg01").GetComponent<Image>();
                var textName = go.Find("textName").GetComponent<Text>();
                var board = go.Find("btn").GetComponent<UIDragBoard>();
                bg01.color = skill.GetIconColor();
                textName.text = skill.GetShortName();
                // Assigned rather than added, so a reused cell adds the skill now shown in it, for
                // this adventurer.
                board.clickCB = delegate(PointerEventData e)
                {
                    ClickSkillSelect(adventurer, skill);
                };
            }

            for (int i = releasableSkillDict[adventurer].Count; i < autoSkillSelectCellList.Count; i++)
            {
                autoSkillSelectCellList[i].gameObject.SetActive(false);
            }
        }
        
        private void ClickSkillSelect(Adventurer adventurer, SkillData skill)
        {
            // A cell is created only if BattleSystem accepts the skill. The popup closes either
            // way.
            bool success = BattleSystem.Instance.AddAutoSkill(adventurer, skill);
            if (success)
            {
                AddAutoSkill(adventurer, skill);
            }
            rootSelect.gameObject.SetActive(false);
        }
        #endregion

        #region 拖动技能改变排序
        /// <summary>
        /// 开启拖拽状态
        /// </summary>
        private void BeginDragAutoSkill(SkillData skill, Adventurer adventurer)
        {
            curDragAdventurer = adventurer;
            curDragSkill = skill;
            dragPosY = autoSkillRootDict[adventurer].position.y;    //技能槽的Y坐标
            lineIndex = adventurerLineIndex[adventurer];
            dragCellIndex = skillDataCellIndex[skill];      //拖拽的技能在技能槽里的顺序
            // The drag range runs from slot 0 to the last occupied slot, so a cell cannot be
            // dragged over empty slots.
            maxDragPosX = autoSkillPosMap[lineIndex][cellNextIndex[lineIndex] - 1].x;   //能拖拽的最大位置
            minDragPosX = autoSkillPosMap[lineIndex][0].x;  //能拖拽的最小位置
            dragSkillCell = autoSkillCellDict[skill];       //拖拽的binding节点
            // Making the cell the last child draws it above its siblings while it is dragged.
            dragSkillCell.SetSiblingIndex(autoSkillRootDict[adventurer].childCount);      //显示层级放到最上方
            onDragSkill = true;
            // DragMove is subscribed only for the length of a drag. EndDragAutoSkill unsubscribes
            // it with the same delegate.
            autoSkillCellDict[skill].Find("btn").GetComponent<UIDragBoard>().dragCB += DragMove;        //增加拖拽监听
        }

        private void EndDragAutoSkill(SkillData skill, Adventurer adventurer)
        {
            autoSkillCellDict[skill].Find("btn").GetComponent<UIDragBoard>().dragCB -= DragMove;
            //放置技能ICON动画
            autoSkillCellDict[curDragSkill].DOMove(autoSkillPosMap[lineIndex][dragCellIndex],0.3f);
            onDragSkill = false;
        }

        private void DragMove(PointerEventData eventData)
        {
            // Only the pointer's x is used. The cell stays on the row's y, and x is clamped to the
            // row's occupied range.
            var cx = eventData.position.x;
            cx = cx < minDragPosX ? minDragPosX : cx;
            cx = cx > maxDragPosX ? maxDragPosX : cx;
            dragSkillCell.position = new Vector3(cx, dragPosY);
            // A swap fires once the pointer comes within 10 units of a neighbour's centre. For
            // slot 1 at 391.25, the left edge is 328.75 and the right edge is 453.75, so a pointer
            // at 460 swaps with slot 2. Because x is clamped to slots 0 through last, slot 0 never
            // swaps left and the last slot never swaps right, so the index handed to ExchangeSkill
            // stays inside the list.
            float minEdgePosX = autoSkillPosMap[lineIndex][dragCellIndex].x - autoSkillDeltPosX + 10f;
            float maxEdgePosX = autoSkillPosMap[lineIndex][dragCellIndex].x + autoSkillDeltPosX - 10f;
            if (cx < minEdgePosX)
            {
                ExchangeSkill(dragCellIndex - 1);
            }

            if (cx > maxEdgePosX)
            {
                ExchangeSkill(dragCellIndex + 1);
            }
        }

        /// <summary>
        /// Relies on each skill's slot index matching its index in the BattleSystem list, which
        /// AddAutoSkill and RemoveAutoSkill keep. The dragged cell is not moved here because it
        /// follows the pointer, and only the neighbour tweens into the freed slot.
        /// </summary>
        private void ExchangeSkill(int exchangeIndex)
        {
            var skillList = BattleSystem.Instance.adventurersAutoSkillTables[curDragAdventurer];
            var skill = skillList[exchangeIndex];
            //放置技能ICON动画
            autoSkillCellDict[skill].DOMove(autoSkillPosMap[lineIndex][dragCellIndex],0.3f);
            //改数据
            skillList.Remove(curDragSkill);
            skillList.Insert(exchangeIndex, curDragSkill);
            //改缓存
            skillDataCellIndex[skill] = dragCellIndex;
            skillDataCellIndex[curDragSkill] = exchangeIndex;
            // Moves the swap thresholds in DragMove to the new slot, so at most one swap happens
            // per step of the pointer.
            dragCellIndex = exchangeIndex;
        }

        #endregion

        #region 启动/关闭开关
        private void UpdateSwitch()
        {
            Text textBtn = btnSwitch.transform.Find("textBtn").GetComponent<Text>();
            // This local textTip is the label under btnSwitch, not the field of the same name that
            // SetTip writes to.
            Text textTip = btnSwitch.transform.Find("textTip").GetComponent<Text>();
            if (BattleSystem.Instance.autoReleaseSkill)
            {
                textBtn.text = "控";
                textTip.text = "自动战斗中";
            }
            else
            {
                textBtn.text = "挂";
                textTip.text = "手动操作中";
            }
        }

        public void SetSwitchBtn(bool active)
        {
            // Hides or shows only the switch button. The auto-release state in BattleSystem is
            // left unchanged.
            btnSwitch.gameObject.SetActive(active);
        }
        #endregion
    }
    
}

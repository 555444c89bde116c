/*
 * Runs a two-phase alchemy screen in Unity UI: first a board where base materials are placed into
 * slots, then a draggable map of loop nodes joined by lines, with a panel listing the effect
 * grades of the selected loop. InitViewLogic must run once first, because it creates every
 * dictionary, hides the templates and wires the events. OpenView then stores the map config,
 * rebuilds loops and lines from it and shows the material board; the Next button calls nextStateCB
 * and switches to the loop map. Cells, lines and grade rows are cloned from hidden templates and
 * reused on later opens, and lines are recycled through a pool. Callers push inputs through
 * AlchemyInputUpdate and UpdateMaterialInput, and read state back through GetAlchemyRecord,
 * GetActiveEffectGrade and GetInputLimit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Alchemy
{   
    public class AlchemyLoopView : MonoBehaviour
    {
        /// <summary>
        /// Each temp* object is a template that FormatView hides and that is cloned under the
        /// matching root* container.
        /// </summary>
        public RectTransform tempLoop;
        public RectTransform rootLoop;
        public RectTransform tempLine;
        public RectTransform rootLine;

        public RectTransform tempEffectGrade;
        public RectTransform rootEffectGrade;

        /// <summary>
        /// Drag surface that moves rootLoop and reports background clicks; a click that is not a
        /// drag clears the loop selection.
        /// </summary>
        public UIDragBoard imgDragboard;
        public Button btnExit;
        public Button btnMix;
        public RectTransform bgEffectGrade;
        public RectTransform textArrow;
        public AlchemyLoopResultView alchemyLoopResultView;
        public HelpView helpView;

        //Material
        public RectTransform baseMaterialView;
        public Text textBaseMaterialTip;
        public RectTransform tempMaterial;
        public RectTransform rootMaterial;
        public Button btnNext;
        public RectTransform baseItem;

        /// <summary>
        /// Set by SetLoopMapConfig; InitAllLoop, the line code and the material board all read
        /// loops, positions and limits from it, so it must be set before InitLoopMap or
        /// OpenMaterialView.
        /// </summary>
        private ConfigLoopMap selectLoopMap;
        /// <summary>
        /// Loop cells keyed by loopIndex. InitAllLoop hides them rather than destroying them, so a
        /// later map with the same index reuses the same cell.
        /// </summary>
        private Dictionary<int, Transform> loopCellDict;
        /// <summary>
        /// Holds the Clone results of the config loops; all runtime state (inputs, unlock flags,
        /// grade levels) is read from and written to these entries.
        /// </summary>
        private Dictionary<int, AlchemyLoop> alchemyLoopDict;
        /// <summary>
        /// Loop indices in config order; UpdateView walks this list.
        /// </summary>
        private List<int> loopIndexList;
        public delegate void LoopClickFun(int index);
        /// <summary>
        /// Multicast click handler. InitEvent adds SetSelectIndex, and -1 is passed to clear the
        /// selection.
        /// </summary>
        public LoopClickFun loopClickFun;
        /// <summary>
        /// Keyed by an ordered index pair, so a connection listed on both loops maps to one line.
        /// </summary>
        private Dictionary<LineKey, RectTransform> lineDict;
        private Stack<RectTransform> linePool;
        /// <summary>
        /// -1 means no loop is selected; UpdateEffectGrade and UpdateArrow hide their UI in that
        /// case.
        /// </summary>
        private int selectLoopIndex;
        /// <summary>
        /// Grade rows only grow; rows beyond the selected loop's grade count are hidden, not
        /// removed.
        /// </summary>
        private List<RectTransform> effectGradeList;
        /// <summary>
        /// Incremented by TotalMaterialCountAdd, then saved and restored through the alchemy
        /// record.
        /// </summary>
        private int totalMaterialCount;

        //Material
        private List<RectTransform> materialCellList;
        /// <summary>
        /// The next three dictionaries share keys: 0..n-1 for the base material slots, plus -1 for
        /// the improve base item slot when it is present.
        /// </summary>
        private Dictionary<int, RectTransform> materialItemCellDict;
        private Dictionary<int, RectTransform> materialBgSelectDict;
        private Dictionary<int, LoopInputLimit> materialInputLimitDict;
        /// <summary>
        /// InitEvent adds UpdateMaterialFrame, so clicking a slot moves the selection frame to that
        /// slot.
        /// </summary>
        public IndexSelectFun materialClickFun;

        /// <summary>
        /// Call this once before any other method. A second call would add every event handler
        /// again, so each click would then fire twice.
        /// </summary>
        public void InitViewLogic()
        {
            //Init Data
            InitData();
            
            //Init Cell
            FormatView();

            InitEvent();

            //Init Result View
            alchemyLoopResultView.InitViewLogic();
        }

        /// <summary>
        /// Needs selectLoopMap to be set. It rebuilds the loop cells and lines, then refreshes lock
        /// state, the grade panel and the arrow.
        /// </summary>
        public void InitLoopMap()
        {
            //Init Loop
            InitAllLoop();

            UpdateView();
        }

        /// <summary>
        /// The config is stored before InitLoopMap because the rebuild reads it. OpenMaterialView
        /// then hides the freshly built loop map behind the material board.
        /// </summary>
        public void OpenView(ConfigLoopMap loopMap, bool isImprove)
        {
            SetLoopMapConfig(loopMap);
            InitLoopMap();
            OpenMaterialView(isImprove);
        }

        public void SetLoopMapConfig(ConfigLoopMap loopMap)
        {
            selectLoopMap = loopMap;
        }

        public ConfigLoopMap GetLoopMapConfig()
        {
            return selectLoopMap;
        }

        private void InitData()
        {
            loopCellDict = new Dictionary<int, Transform>();
            alchemyLoopDict = new Dictionary<int, AlchemyLoop>();
            loopIndexList = new List<int>();
            lineDict = new Dictionary<LineKey, RectTransform>();
            effectGradeList = new List<RectTransform>();
            // Starts with no loop selected, so the first UpdateView hides the grade panel and the
            // arrow.
            selectLoopIndex = -1;
            linePool = new Stack<RectTransform>();
            materialCellList = new List<RectTransform>();
            materialItemCellDict = new Dictionary<int, RectTransform>();
            materialBgSelectDict = new Dictionary<int, RectTransform>();
            materialInputLimitDict = new Dictionary<int, LoopInputLimit>();
        }

        private void InitEvent()
        {
            loopClickFun += SetSelectIndex;
            // Lets the drag board move rootLoop, so the whole map of loop cells pans together.
            imgDragboard.StartDragMove(rootLoop);
            imgDragboard.clickCB += OnClickBackGround;

            materialClickFun += UpdateMaterialFrame;
            btnNext.onClick.AddListener(OpenAlchemyLoopView);
        }

        /// <summary>
        /// Clones inherit the inactive state of these templates, which is why every clone is
        /// explicitly activated after Instantiate.
        /// </summary>
        private void FormatView()
        {
            tempLoop.gameObject.SetActive(false);
            tempLine.gameObject.SetActive(false);
            tempEffectGrade.gameObject.SetActive(false);
            bgEffectGrade.gameObject.SetActive(false);

            tempMaterial.gameObject.SetActive(false);

            textArrow.gameObject.SetActive(false);
        }

        private void UpdateView()
        {
            foreach (var loopIndex in loopIndexList)
            {
                UpdateLoop(loopIndex);
            }
            UpdateEffectGrade();

            //Update Arrow
            UpdateArrow();
        }

        /// <summary>
        /// Unlike InitAllLoop, which hides cells and pools lines, this destroys them, clears
        /// selection and the material count, and snaps the panned map back to the origin. Grade
        /// rows and material cells are kept.
        /// </summary>
        public void ResetView()
        {
            foreach (var item in loopCellDict.Keys)
            {
                GameObject.Destroy(loopCellDict[item].gameObject);
            }

            foreach (var item in lineDict.Keys)
            {
                GameObject.Destroy(lineDict[item].gameObject);
            }

            lineDict.Clear();
            loopCellDict.Clear();
            alchemyLoopDict.Clear();
            loopIndexList.Clear();
            selectLoopIndex = -1;
            totalMaterialCount = 0;
            rootLoop.transform.localPosition = Vector3.zero;
            alchemyLoopResultView.ResetView();
        }

        #region Event CallBack
        /// <summary>
        /// A pointer-up at the end of a drag also arrives here as a click; the dragging flag keeps
        /// a pan from clearing the selection.
        /// </summary>
        private void OnClickBackGround(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (!eventData.dragging)
            {
                loopClickFun(-1);
            }
        }
        #endregion

        #region AllLoop
        /// <summary>
        /// Rebuilds the map for selectLoopMap. All cells are hidden and all lines go back to the
        /// pool first; then each config loop is cloned and drawn, and finally a line is laid for
        /// each listed connection.
        /// </summary>
        private void InitAllLoop()
        {
            alchemyLoopDict.Clear();
            loopIndexList.Clear();

            foreach (var loopIndex in loopCellDict.Keys)
            {
                loopCellDict[loopIndex].gameObject.SetActive(false);
            }

            foreach (var lineKey in lineDict.Values)
            {
                lineKey.gameObject.SetActive(false);
                linePool.Push(lineKey);
            }

            lineDict.Clear();

            foreach (var loop in selectLoopMap.alchemyLoops)
            {
                InitLoop(loop);
            }

            foreach (var item in alchemyLoopDict.Values)
            {
                if (item.connectLoop != null && item.connectLoop.Count > 0)
                {
                    foreach (var connectLoopIndex in item.connectLoop)
                    {
                        // A connection listed on both loops resolves to the same LineKey, so
                        // AddLine reuses and redraws that one line instead of adding a second.
                        AddLine(item.loopIndex, connectLoopIndex);
                        RectTransform line = GetLine(item.loopIndex, connectLoopIndex);
                        if (item.unlockCount > 0)
                        {
                            // The unlock requirement badge is moved onto the connecting line; for
                            // a locked loop with several connections, the last connection
                            // processed decides where the badge sits.
                            loopCellDict[item.loopIndex].Find("rootUnlockTable").GetComponent<RectTransform>().position = line.position;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws if two config loops share a loopIndex. UnlockUpdate runs on the
        /// clone before drawing, so later UpdateLoop calls see its unlock state.
        /// </summary>
        private void InitLoop(AlchemyLoop loop)
        {
            var loopIndex = loop.loopIndex;
            var loopClone = loop.Clone<AlchemyLoop>();
            loopIndexList.Add(loopIndex);
            alchemyLoopDict.Add(loopIndex, loopClone);
            loopClone.UnlockUpdate();
            if (!loopCellDict.ContainsKey(loopIndex))
            {
                loopCellDict[loopIndex] = Instantiate(tempLoop, rootLoop).transform;
            }

            loopCellDict[loopIndex].gameObject.SetActive(true);

            // Uses the configured position when one exists for this index; otherwise it falls back
            // to a row, so index 3 lands at (300, 0).
            if (selectLoopMap.loopPos != null && loopIndex < selectLoopMap.loopPos.Count)
            {
                loopCellDict[loopIndex].localPosition = selectLoopMap.loopPos[loopIndex];
            }
            else
            {
                loopCellDict[loopIndex].localPosition = new Vector3(loopIndex * 100, 0);
            }
            var textMaterial = loopCellDict[loopIndex].Find("textMaterial").GetComponent<Text>();
            // A loop without an icon shows a fixed fallback character.
            if (loopClone.icon == null)
            {
                textMaterial.text = "火";
            }
            else
            {
                textMaterial.text = loopClone.icon;
            }
            // Tints the six input-element images "imgElement (1)" to "imgElement (6)" with the
            // loop's element color.
            for (int i = 1; i < 7; i++)
            {
                var imgElementCell_0 = loopCellDict[loopIndex].Find(string.Format("rootInputElement/imgElement ({0})", i)).GetComponent<Image>();
                imgElementCell_0.color = AlchemySystem.elementColorDict01[loopClone.loopElement];
            }
            var imgElementCell_2 = loopCellDict[loopIndex].Find("bgLoop (2)").GetComponent<Image>();
            imgElementCell_2.color = AlchemySystem.elementColorDict03[loopClone.loopElement];

            if (loopClone.unlockCount > 0)
            {
                var rootUnlockTable = loopCellDict[loopIndex].Find("rootUnlockTable").GetComponent<RectTransform>();
                rootUnlockTable.gameObject.SetActive(true);
                var imgElement = rootUnlockTable.Find("imgElement").GetComponent<Image>();
                var textCount = rootUnlockTable.Find("textCount").GetComponent<Text>();

                imgElement.color = AlchemySystem.elementColorDict01[loopClone.unlockElement];
                textCount.text = "X " + loopClone.unlockCount;
            }
            else
            {
                loopCellDict[loopIndex].Find("rootUnlockTable").GetComponent<RectTransform>().gameObject.SetActive(false);
            }
            var btn = loopCellDict[loopIndex].Find("btnClickBoard/").GetComponent<Button>();
            // Cells are reused across maps, so old listeners are removed; otherwise a reused cell
            // would also fire the handlers bound for earlier maps.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                loopClickFun(loopIndex);
            });
        }

        /// <summary>
        /// Toggles the lock icon and the unlock requirement badge from the clone's unlock flag.
        /// </summary>
        private void UpdateLoop(int index)
        {
            var loop = alchemyLoopDict[index];
            var imgLock = loopCellDict[index].Find("bgLoop (2)/imgLock");
            var inputElement = loopCellDict[index].Find("rootInputElement");
            var rootUnlockTable = loopCellDict[index].Find("rootUnlockTable").GetComponent<RectTransform>();

            if (loop.unlock)
            {
                imgLock.gameObject.SetActive(false);
                inputElement.gameObject.SetActive(true);

                rootUnlockTable.gameObject.SetActive(false);
            }
            else
            {
                imgLock.gameObject.SetActive(true);
                inputElement.gameObject.SetActive(false);

                rootUnlockTable.gameObject.SetActive(true);
            }

            inputElement.gameObject.SetActive(false);
        }

        /// <summary>
        /// Uses the same fallback rule as InitLoop, so the line endpoints computed from it line up
        /// with where the cells were placed.
        /// </summary>
        private Vector2 GetLoopPosByIndex(int index)
        {
            Vector2 pos;
            if(selectLoopMap.loopPos != null && index < selectLoopMap.loopPos.Count)
            {
                pos = selectLoopMap.loopPos[index];
            }
            else
            {
                pos = new Vector3(index * 100, 0);
            }

            return pos;
        }
        #endregion

        #region Select
        /// <summary>
        /// Target of loopClickFun: a cell click passes its loopIndex and a background click passes
        /// -1, and the whole view is redrawn to match.
        /// </summary>
        public void SetSelectIndex(int index)
        {
            //Update View
            selectLoopIndex = index;

            UpdateView();
        }
        #endregion

        #region Update Info
        /// <summary>
        /// Requires a selected loop: with selectLoopIndex at -1 the dictionary lookup throws. The
        /// item is added to the selected loop, then every loop re-checks its unlock state against
        /// it, and the line between them is highlighted when that loop is unlocked.
        /// </summary>
        public void AlchemyInputUpdate(Item inputItem)
        {
            var loop = alchemyLoopDict[selectLoopIndex];
            loop.inputItemList.Add(inputItem);
            loop.InputUpdate();

            foreach (var index in alchemyLoopDict.Keys)
            {
                alchemyLoopDict[index].UnlockUpdate(loop);
                // SetLineActive ignores pairs that have no line, which includes the selected loop
                // paired with itself.
                SetLineActive(loop.loopIndex, index, alchemyLoopDict[index].unlock);
            }

            UpdateView();
        }

        public Dictionary<int, AlchemyLoop> GetAlchemyLoopDict()
        {
            return alchemyLoopDict;
        }

        /// <summary>
        /// Must be assigned before Next is clicked, because OpenAlchemyLoopView invokes it without
        /// a null check.
        /// </summary>
        public UnityEngine.Events.UnityAction nextStateCB;

        /// <summary>
        /// Switches from the material board to the loop map: it shows the map and grade panel,
        /// hides the board, slides the Mix button down from y 590 to 290 over one second, and
        /// clears any selection.
        /// </summary>
        private void OpenAlchemyLoopView()
        {
            nextStateCB();

            rootLoop.gameObject.SetActive(true);
            bgEffectGrade.gameObject.SetActive(true);
            btnMix.gameObject.SetActive(true);
            baseMaterialView.gameObject.SetActive(false);

            btnMix.transform.localPosition = new Vector3(0, 590);
            btnMix.transform.DOLocalMoveY(290, 1);

            loopClickFun(-1);

            alchemyLoopResultView.SetExpand(0);
        }
        #endregion

        #region Arrow
        /// <summary>
        /// Old tweens are killed before restarting, so repeated selections don't stack bobbing
        /// animations. The arrow is placed 60 world units above the selected cell, then moves 40
        /// local units up and back, forever.
        /// </summary>
        private void UpdateArrow()
        {
            if (selectLoopIndex != -1)
            {
                textArrow.gameObject.SetActive(true);
                textArrow.DOKill();

                textArrow.SetSiblingIndex(-1);

                Vector3 targetPos = loopCellDict[selectLoopIndex].position + new Vector3(0, 60);
                textArrow.position = targetPos;

                textArrow.DOLocalMoveY(textArrow.localPosition.y + 40, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            }
            else
            {
                textArrow.DOKill();
                textArrow.gameObject.SetActive(false);
            }
        }
        #endregion

        #region  Line
        /// <summary>
        /// Always stored with a no greater than b, so (5, 2) and (2, 5) give the same key; default
        /// struct equality compares both fields.
        /// </summary>
        private struct LineKey
        {
            public int a;
            public int b;
        }

        /// <summary>
        /// Throws KeyNotFoundException if AddLine has not been called for this pair.
        /// </summary>
        private RectTransform GetLine(int indexA, int indexB)
        {
            LineKey lineKey;
            if (indexA < indexB)
            {
                lineKey.a = indexA;
                lineKey.b = indexB;
            }
            else
            {
                lineKey.a = indexB;
                lineKey.b = indexA;
            }

            return lineDict[lineKey];
        }

        /// <summary>
        /// Takes a pooled line if one is free, otherwise clones the template. It hides the
        /// highlight child so the line starts unlit, then redraws it between the two loop
        /// positions.
        /// </summary>
        private void AddLine(int indexA, int indexB)
        {
            LineKey lineKey;
            if (indexA < indexB)
            {
                lineKey.a = indexA;
                lineKey.b = indexB;
            }
            else
            {
                lineKey.a = indexB;
                lineKey.b = indexA;
            }


            if (!lineDict.ContainsKey(lineKey))
            {
                if (linePool.Count > 0)
                {
                    lineDict[lineKey] = linePool.Pop();
                }
                else
                {
                    lineDict[lineKey] = Instantiate(tempLine, rootLine).GetComponent<RectTransform>();
                }
            }

            var line = lineDict[lineKey];
            line.gameObject.SetActive(true);

            line.Find("Image").GetComponent<RectTransform>().gameObject.SetActive(false);

            DrawLine(line, GetLoopPosByIndex(indexA), GetLoopPosByIndex(indexB));
        }

        /// <summary>
        /// Centres the line between the points and stretches it to their distance. For example, a =
        /// (0, 0) and b = (100, 100) give a midpoint of (50, 50) and a width of about 141.4; the
        /// signed angle from (-100, -100) to left is -45, so the line is rotated +45 degrees to
        /// point from a to b.
        /// </summary>
        private void DrawLine(RectTransform line, Vector2 a, Vector2 b)
        {
            var distance = Vector2.Distance(a, b);
            var angle = Vector2.SignedAngle(a - b, Vector2.left);
            line.anchoredPosition = (a + b) / 2;
            line.sizeDelta = new Vector2(distance, 12);
            line.localRotation = Quaternion.AngleAxis(-angle, Vector3.forward);
        }

        /// <summary>
        /// Only the highlight child "Image" is toggled; the base line stays visible either way.
        /// </summary>
        private void SetLineActive(int indexA, int indexB, bool active)
        {
            LineKey lineKey;
            if (indexA < indexB)
            {
                lineKey.a = indexA;
                lineKey.b = indexB;
            }
            else
            {
                lineKey.a = indexB;
                lineKey.b = indexA;
            }


            if (!lineDict.ContainsKey(lineKey))
            {
                return;
            }

            var line = lineDict[lineKey];
            line.Find("Image").GetComponent<RectTransform>().gameObject.SetActive(active);
        }
        #endregion

        #region EffectGrade
        private void UpdateEffectGrade()
        {
            //极简处理方法，无隐藏奖励
            if(selectLoopIndex == -1)
            {
                HideEffectGrade();
                return;
            }

            ShowEffectGrade();

            // The leftover input is the input count minus the requirements of the grades reached
            // above the locked level. For example, with locked level 0, level 2, 10 inputs and
            // grades 1 and 2 needing 3 and 4, the leftover is 3.
            var loop = alchemyLoopDict[selectLoopIndex];
            var inputElementMaxIndex = 0;
            var inputElementCount = loop.inputElementCount;  //当前投入量

            for (int i = loop.lockEffectGradeLevel+1; i <= loop.effectGradeLevel; i++)
            {
                inputElementCount -= loop.effectGrades[i].requireElementCount;
            }

            // Reached grades (i up to effectGradeLevel) are fully filled. The next grade fills as
            // many pips as the leftover count, and later grades stay blank.
            for (int i = 0; i < loop.effectGrades.Count; i++)
            {
                var grade = loop.effectGrades[i];
                if (inputElementMaxIndex < grade.requireElementCount)
                {
                    inputElementMaxIndex = grade.requireElementCount;
                }

                if (i >= effectGradeList.Count)
                {
                    effectGradeList.Add(Instantiate(tempEffectGrade, rootEffectGrade).GetComponent<RectTransform>());
                }

                effectGradeList[i].gameObject.SetActive(true);
                var rootElement = effectGradeList[i].Find("rootElement");
                // Each row has eight pip images, so a requirement above 8 still shows only eight
                // pips.
                for (int j = 0; j < 8; j++)
                {
                    var imgElement = rootElement.Find(string.Format("imgElement ({0})", (j + 1))).GetComponent<Image>();
                    imgElement.color = AlchemySystem.elementColorDict01[loop.loopElement];
                    if (j >= grade.requireElementCount)
                    {
                        imgElement.gameObject.SetActive(false);
                    }
                    else
                    {
                        imgElement.gameObject.SetActive(true);

                        var imgState = imgElement.transform.GetChild(0).GetComponent<Image>();
                        if (i <= loop.effectGradeLevel)
                        {
                            imgState.color = AlchemySystem.elementColorDict02[loop.loopElement];
                        }
                        else if (i == loop.effectGradeLevel + 1)
                        {
                            if (j < inputElementCount)
                            {
                                imgState.color = AlchemySystem.elementColorDict02[loop.loopElement];
                            }
                            else
                            {
                                imgState.color = new Color32(0xff, 0xff, 0xff, 0xD0);
                            }
                        }
                        else
                        {
                            imgState.color = new Color32(0xff, 0xff, 0xff, 0xD0);
                        }
                    }

                }

                var textEffectPre = effectGradeList[i].Find("textEffect01").GetComponent<Text>();
                var textEffect = effectGradeList[i].Find("textEffect02").GetComponent<Text>();
                textEffectPre.gameObject.SetActive(false);
                textEffect.text = grade.GetShortWord();

                if (i <= loop.effectGradeLevel)
                {
                    textEffect.color = new Color32(77, 77, 77, 255);
                }
                else
                {
                    textEffect.color = new Color32(153, 153, 153, 255);
                }

                var btn = textEffect.GetComponent<Button>();
                // Rows are reused, so old tip listeners are cleared. A grade with a null
                // description gets no click handler.
                btn.onClick.RemoveAllListeners();
                var tip = grade.GetDescription();
                if(tip != null)
                {
                    btn.onClick.AddListener(() =>
                    {
                        TipSystem.Instance.SetTipA(tip, textEffect.rectTransform.position);
                    });
                }

                effectGradeList[i].Find("rootElement").GetComponent<RectTransform>().gameObject.SetActive(true);
                effectGradeList[i].Find("textArrow").gameObject.SetActive(false);
            }

            if (effectGradeList.Count > loop.effectGrades.Count)
            {
                for (int i = loop.effectGrades.Count; i < effectGradeList.Count; i++)
                {
                    effectGradeList[i].gameObject.SetActive(false);
                }
            }

            // Width is based on the largest requirement among the loop's grades; a maximum of 5
            // gives 5 * 20 + 300 = 400 for every row.
            var width = inputElementMaxIndex * 20 + 300;
            for (int i = 0; i < effectGradeList.Count; i++)
            {
                effectGradeList[i].sizeDelta = new Vector2(width, 30);
            }

            // Forces the layout to update now, so rootEffectGrade.sizeDelta already includes the
            // new rows when the background is sized 4 units taller.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rootEffectGrade.GetComponent<RectTransform>());

            bgEffectGrade.sizeDelta = rootEffectGrade.sizeDelta + new Vector2(0, 4);
        }

        private void HideEffectGrade()
        {
            // The panel is deactivated only when the slide-out finishes. ShowEffectGrade kills a
            // slide-out still running, so a show that follows quickly leaves it visible.
            bgEffectGrade.transform.DOLocalMove(new Vector3(0, -700f), 0.2f).SetEase(Ease.Flash).OnComplete(() =>
            {
                bgEffectGrade.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// The panel is activated before the slide-in starts, so it is visible as it moves up to y
        /// -330.
        /// </summary>
        private void ShowEffectGrade()
        {
            bgEffectGrade.transform.DOKill();
            bgEffectGrade.gameObject.SetActive(true);
            bgEffectGrade.transform.DOLocalMove(new Vector3(0, -330f), 0.2f).SetEase(Ease.Flash);
        }

        /// <summary>
        /// For each loop it collects grades 0 through effectGradeLevel; a loop at level 1 adds
        /// grades 0 and 1, and a level of -1 adds nothing.
        /// </summary>
        public List<EffectGrade> GetActiveEffectGrade()
        {
            List<EffectGrade> activeEffectGrades = new List<EffectGrade>();
            foreach (var index in alchemyLoopDict.Keys)
            {
                var loop = alchemyLoopDict[index];
                if (loop.effectGradeLevel >= 0)
                {
                    for (int i = 0; i < loop.effectGradeLevel + 1; i++)
                    {
                        activeEffectGrades.Add(loop.effectGrades[i]);
                    }
                }
            }

            return activeEffectGrades;
        }
        #endregion

        #region  Save
        /// <summary>
        /// Stores one record per loop with its current grade level, plus the total material count.
        /// </summary>
        public Item.AlchemyRecord GetAlchemyRecord()
        {
            Item.AlchemyRecord alchemyRecord = new Item.AlchemyRecord();
            alchemyRecord.effectGradeRecords = new List<Item.EffectGradeRecord>();

            foreach (var loopIndex in alchemyLoopDict.Keys)
            {
                var loop = alchemyLoopDict[loopIndex];
                Item.EffectGradeRecord effectGradeRecord = new Item.EffectGradeRecord();
                effectGradeRecord.loopIndex = loopIndex;
                effectGradeRecord.effecGradelevel = loop.effectGradeLevel;
                alchemyRecord.effectGradeRecords.Add(effectGradeRecord);
            }

            alchemyRecord.inputCount = totalMaterialCount;

            return alchemyRecord;
        }

        /// <summary>
        /// Loops must already be built: an unknown loopIndex throws. The current and locked levels
        /// are both set, so restored grades count as locked and UpdateEffectGrade subtracts no
        /// requirement for them. It does not redraw, so the change shows on the next UpdateView.
        /// </summary>
        public void SetAlchemyRecord(Item.AlchemyRecord alchemyRecord)
        {
            if (alchemyRecord.effectGradeRecords != null)
            {
                foreach (var record in alchemyRecord.effectGradeRecords)
                {
                    var loop = alchemyLoopDict[record.loopIndex];
                    loop.lockEffectGradeLevel = record.effecGradelevel;
                    loop.effectGradeLevel = record.effecGradelevel;
                }
            }

            this.totalMaterialCount = alchemyRecord.inputCount;

            // Each loop re-checks its unlock state against every loop, itself included, and the
            // matching line highlights follow; this makes n * n calls for n loops.
            foreach (var a in alchemyLoopDict.Values)
            {
                foreach (var b in alchemyLoopDict.Values)
                {
                    b.UnlockUpdate(a);
                    if (b.connectLoop.Count > 0)
                    {
                        SetLineActive(a.loopIndex, b.loopIndex, b.unlock);
                    }
                }
            }
        }
        #endregion

        #region result

        public void TotalMaterialCountAdd()
        {
            totalMaterialCount++;
        }

        public void UpdateResult(Item item ,int count)
        {
            alchemyLoopResultView.UpdateResult(item, count);
        }
        #endregion

        #region BaseMaterial
        /// <summary>
        /// Shows the material board with Next hidden until UpdateNextBtn(true). In improve mode the
        /// base item slot is added under key -1 and preselected; otherwise slot 0 is preselected.
        /// </summary>
        private void OpenMaterialView(bool isImprove=false)
        {
            rootLoop.gameObject.SetActive(false);
            bgEffectGrade.gameObject.SetActive(false);
            btnMix.gameObject.SetActive(false);
            baseMaterialView.gameObject.SetActive(true);
            btnNext.gameObject.SetActive(false);
            textBaseMaterialTip.gameObject.SetActive(true);

            InitBaseMaterialInputBoard();

            if (isImprove)
            {
                InitBaseItemBoard();
                UpdateMaterialFrame(-1);
                baseItem.gameObject.SetActive(true);
                textBaseMaterialTip.text = "选择需要重铸的物品";
            }
            else
            {
                UpdateMaterialFrame(0);
                baseItem.gameObject.SetActive(false);
                textBaseMaterialTip.text = "投放原料 打造坯材";
            }

        }

        /// <summary>
        /// Clears all three slot dictionaries first, so a -1 entry left from an earlier improve
        /// session is dropped unless InitBaseItemBoard runs again. Cells are reused by position,
        /// and any extra cells are hidden.
        /// </summary>
        private void InitBaseMaterialInputBoard()
        {
            materialItemCellDict.Clear();
            materialBgSelectDict.Clear();
            materialInputLimitDict.Clear();

            for (int i = 0; i < selectLoopMap.baseMaterial.Length; i++)
            {
                if (i >= materialCellList.Count)
                {
                    materialCellList.Add(Instantiate(tempMaterial, rootMaterial));
                }
                materialCellList[i].gameObject.SetActive(true);

                // A copy of the for loop variable is needed, because the lambda would otherwise
                // capture the single shared i and every button would report the final value.
                int index = i;
                var inputLimit = selectLoopMap.baseMaterial[i];

                materialInputLimitDict[index] = inputLimit;
                var rootItem = materialCellList[i].Find("tempItem").GetComponent<RectTransform>();
                materialItemCellDict[index] = rootItem;
                rootItem.gameObject.SetActive(false);
                materialCellList[i].Find("textLimit").GetComponent<Text>().text = inputLimit.GetWord();
                var bgSelect = materialCellList[i].Find("bgSelect").GetComponent<RectTransform>();
                materialBgSelectDict[index] = bgSelect;
                var btn = materialCellList[i].Find("btn").GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => 
                {
                    materialClickFun(index);
                });
            }

            for (int i = selectLoopMap.baseMaterial.Length; i < materialCellList.Count; i++)
            {
                materialCellList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Lights only the slot whose key matches; an index with no slot, such as 0 when there are
        /// no base materials, leaves every frame off.
        /// </summary>
        public void UpdateMaterialFrame(int selectMaterialIndex)
        {
            foreach (var index in materialBgSelectDict.Keys)
            {
                if (selectMaterialIndex == index)
                {
                    materialBgSelectDict[index].gameObject.SetActive(true);
                }
                else
                {
                    materialBgSelectDict[index].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The argument must hold an entry for every registered slot, including -1 in improve mode,
        /// or the lookup throws; a null entry hides that slot's item.
        /// </summary>
        public void UpdateMaterialInput(Dictionary<int,Item> materialItemInputDict)
        {
            foreach (var index in materialItemCellDict.Keys)
            {
                var item = materialItemInputDict[index];

                UpdateItemInfo(materialItemCellDict[index], item);
            }
        }

        private void UpdateItemInfo(RectTransform itemRoot, Item item)
        {

            if (item == null)
            {
              itemRoot.gameObject.SetActive(false);
                return;
            }
            itemRoot.gameObject.SetActive(true);
            var itemConfig = ItemSystem.Instance.GetItemConfig(item.itemID);

            foreach (Item.ElementEnum element in Enum.GetValues(typeof(Item.ElementEnum)))
            {
                // Children of rootElement are found by the enum's integer value, so their order
                // must follow the values of ElementEnum.
                var eleRoot = itemRoot.Find("rootElement").GetChild((int)element);
                if (item.element.Contains(element))
                {
                    eleRoot.gameObject.SetActive(true);
                }
                else
                {
                    eleRoot.gameObject.SetActive(false);
                }
            }

            var textIcon = itemRoot.Find("textIcon").GetComponent<Text>();
            var icon = itemConfig.icon;
            // An item config without an icon shows a fixed fallback label.
            if (icon == null)
            {
                textIcon.text = "缺画";
            }
            else
            {
                textIcon.text = icon;
            }

            var textElementCount = itemRoot.transform.Find("textElementCount").GetComponent<Text>();
            textElementCount.text = ItemSystem.ElementCountToWord(item.elementCount);
        }

        /// <summary>
        /// The Next button and the tip text are shown in turn: finishing reveals Next and hides the
        /// tip.
        /// </summary>
        public void UpdateNextBtn(bool finish)
        {
            btnNext.gameObject.SetActive(finish);
            textBaseMaterialTip.gameObject.SetActive(!finish);
        }
        #endregion

        #region Improve
        /// <summary>
        /// Registers the base item slot under key -1 in all three dictionaries, so clicks, frames
        /// and limit lookups treat it like a material slot. It must run after
        /// InitBaseMaterialInputBoard, which clears them.
        /// </summary>
        private void InitBaseItemBoard()
        {
            materialInputLimitDict[-1] = selectLoopMap.improveLimit;
            var rootItem = baseItem.Find("tempItem").GetComponent<RectTransform>();
            rootItem.gameObject.SetActive(false);
            materialItemCellDict[-1] = rootItem;

            baseItem.Find("textLimit").GetComponent<Text>().text = selectLoopMap.improveLimit.GetWord();
            var bgSelect = baseItem.Find("bgSelect").GetComponent<RectTransform>();
            materialBgSelectDict[-1] = bgSelect;
            var btn = baseItem.Find("btn").GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                materialClickFun(-1);
            });
        }
        #endregion

        /// <summary>
        /// Throws for an unregistered index; -1 is valid only after an improve-mode open.
        /// </summary>
        public LoopInputLimit GetInputLimit(int index)
        {
            return materialInputLimitDict[index];
        }
    }
}

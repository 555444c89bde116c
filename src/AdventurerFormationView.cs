/*
 * Shows a 5-by-3 formation grid of adventurer cells and lets the player rearrange them by
 * dragging. InitViewLogic builds the grid maps from rootGrid's children and hooks pointer
 * callbacks. SetAdventurerList then places adventurers through UpdateGrid, which keeps
 * adventurerPosDict and formationPosList in step. A press on an occupied cell starts a drag that
 * Update follows each frame. On left-button release, EndDrag moves or swaps adventurers and sends
 * formationPosList to ExplorationSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alchemy
{
    public class AdventurerFormationView : MonoBehaviour
    {
        public RectTransform rootGrid;

        public RectTransform rootDrag;

        public Button btnBg;

        /// <summary>
        /// Maps grid coordinates, x from 1 to 5 and y from 1 to 3, to their cell transforms.
        /// </summary>
        private Dictionary<Vector2Int, RectTransform> gridCellDict;
        /// <summary>
        /// Every one of the 15 coordinates is present as a key, with null for an empty cell, so
        /// EndDrag can index any cell without checking.
        /// </summary>
        private Dictionary<Vector2Int, Adventurer> adventurerPosDict;

        /// <summary>
        /// InitData must run before SetAdventurerList, which uses formationPosList and the grid
        /// dictionaries.
        /// </summary>
        public void InitViewLogic()
        {
            InitData();
            FormatView();
            InitEvent();
        }

        private void InitData()
        {
            gridCellDict = new Dictionary<Vector2Int, RectTransform>();
            adventurerPosDict = new Dictionary<Vector2Int, Adventurer>();
            int _childIndex = 0;

            // Children are read row by row from the top: child 0 is (1,3), child 4 is (5,3), child
            // 5 is (1,2) and child 14 is (5,1). rootGrid therefore needs at least 15 children,
            // each with a UIDragBoard below it.
            for (int j = 3; j > 0; j--)//j=yaxis
            {
                for (int k = 1; k < 6; k++)//k = xaxis
                {
                    // Declared inside the loop so each enter delegate captures its own cell
                    // coordinate rather than a shared variable.
                    var _gridPos = new Vector2Int(k, j);
                    var _cell = rootGrid.GetChild(_childIndex).GetComponent<RectTransform>();
                    gridCellDict[_gridPos] = _cell;
                    adventurerPosDict[_gridPos] = null;


                    var _drag = _cell.GetComponentInChildren<UIDragBoard>();

                    _drag.pointEnterCB += delegate (PointerEventData a)
                    {
                        SetMouseOverPos(_gridPos);
                    };

                    _drag.pointExitCB += delegate (PointerEventData a)
                    {
                        // Vector2Int.zero marks "over no cell"; no grid coordinate equals it
                        // because both axes start at 1.
                        SetMouseOverPos(Vector2Int.zero);
                    };

                    // The null path reads neither adventurersList nor formationPosList, so it can
                    // run before those lists exist.
                    UpdateGrid(_gridPos, null);
                    _childIndex++;
                }
            }

            isDrag = false;

            formationPosList = new List<Vector2Int>();
        }

        private void FormatView()
        {
            rootDrag.gameObject.SetActive(false);
        }

        private void InitEvent()
        {
            btnBg.onClick.AddListener(delegate ()
            {
                this.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Empties every cell and adventurerPosDict, but leaves adventurersList and
        /// formationPosList as they are.
        /// </summary>
        public void ResetView()
        {
            foreach (var pos in gridCellDict.Keys)
            {
                UpdateGrid(pos, null);
            }
        }

        private void UpdateGrid(Vector2Int pos, Adventurer adventurer)
        {
            var _cell = gridCellDict[pos];
            var _root = _cell.Find("rootCharacter");
            var _drag = _cell.GetComponentInChildren<UIDragBoard>();

            if (adventurer == null)
            {
                _root.gameObject.SetActive(false);

                // An empty cell gets no press handler, so pressing it starts no drag.
                _drag.pointDownCB = null;

                adventurerPosDict[pos] = null;
                return;
            }
            else
            {
                _root.gameObject.SetActive(true);
                _root.Find("textCharacter").GetComponent<Text>().text = adventurer.charName;

                //拖动
                _drag.pointDownCB = null;
                // The handler list was cleared just above, so a cell keeps exactly one press
                // handler however often UpdateGrid runs on it.
                _drag.pointDownCB += delegate (PointerEventData a)
                {
                    BeginDrag(pos);
                };

                adventurerPosDict[pos] = adventurer;

                // Entry i of formationPosList is the position of adventurer i. The match is by
                // reference equality on the adventurer.
                for(int i = 0;i<adventurersList.Count;i++)
                {
                    if (adventurer == adventurersList[i])
                    {
                        formationPosList[i] = pos;
                    }
                }
            }
        }

        private List<Adventurer> adventurersList;
        private List<Vector2Int> formationPosList;
        /// <summary>
        /// posList needs at least as many entries as adventurersList, each a grid coordinate. Cells
        /// filled by an earlier call are not cleared here, so call ResetView first to start from an
        /// empty grid.
        /// </summary>
        public void SetAdventurerList(List<Adventurer> adventurersList, List<Vector2Int> posList)
        {
            this.adventurersList = adventurersList;

            formationPosList.Clear();

            for (int i = 0; i < adventurersList.Count; i++)
            {
                formationPosList.Add(posList[i]);
                UpdateGrid(posList[i], adventurersList[i]);
            }
        }

        #region Drag
        bool isDrag;

        Vector2Int draggingPos;

        /// <summary>
        /// Only the visuals change here: the cell's character is hidden and rootDrag shows the
        /// name. The grid data stays the same until EndDrag.
        /// </summary>
        private void BeginDrag(Vector2Int pos)
        {
            draggingPos = pos;
            var _cell = gridCellDict[pos];
            var _rootCharacter = _cell.Find("rootCharacter");
            _rootCharacter.gameObject.SetActive(false);
            rootDrag.gameObject.SetActive(true);

            rootDrag.gameObject.GetComponentInChildren<Text>().text = adventurerPosDict[pos].charName;

            isDrag = true;
        }

        private void EndDrag()
        {
            //恢复角色位置
            gridCellDict[draggingPos].Find("rootCharacter").gameObject.SetActive(true);
            rootDrag.gameObject.SetActive(false);

            // A drop outside every cell just puts the character back where it was.
            if (mouseOverPos == Vector2Int.zero) return;

            if (adventurerPosDict[mouseOverPos] == null)//置换
            {
                // The adventurer is read before the source cell is cleared, because UpdateGrid
                // with null erases it from adventurerPosDict.
                var _adventurer = adventurerPosDict[draggingPos];
                UpdateGrid(draggingPos, null);
                UpdateGrid(mouseOverPos, _adventurer);
                
                // formationPosList was already updated inside UpdateGrid, so the new positions are
                // sent.
                ExplorationSystem.Instance.SetAdventurersFormation(formationPosList);
            }
            else if (adventurerPosDict[mouseOverPos] != null)//交换
            {
                // Both adventurers are read before either write, so the second UpdateGrid does not
                // see the first one's change. A drop on the starting cell also lands here, writes
                // the same adventurer back and still sends the formation.
                var _adventurer0 = adventurerPosDict[draggingPos];
                var _adventurer1 = adventurerPosDict[mouseOverPos];
                UpdateGrid(draggingPos, _adventurer1);
                UpdateGrid(mouseOverPos, _adventurer0);
                ExplorationSystem.Instance.SetAdventurersFormation(formationPosList);
            }
        }

        Vector2Int mouseOverPos;
        private void SetMouseOverPos(Vector2Int pos)
        {
            mouseOverPos = pos;
        }


        private void Update()
        {
            UpdateDrag();
        }

        private void UpdateDrag()
        {
            if (isDrag)
            {
                rootDrag.position = Input.mousePosition;
                // Only the left button ends a drag. The drop target is whichever cell the pointer
                // last entered without leaving, as recorded in mouseOverPos.
                if (Input.GetMouseButtonUp(0))  //拖拽结束
                {
                    isDrag = false;
                    rootDrag.gameObject.SetActive(false);
                    EndDrag();
                }
            }
        }
        #endregion

    }
}

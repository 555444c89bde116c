/*
 * Drives the on-screen layer of a turn-based battle: the turn-order queue, a paged skill bar with
 * drag-to-target, head boards above each character that can follow the camera, stacked floating
 * numbers, and a switch button that reacts to click, double click and long press. InitViewLogic
 * must run once before anything else, because it builds the collections and pool that every other
 * method indexes and wires the pointer and button callbacks. Each frame Update moves the dragged
 * skill icon, repositions tracked head boards, counts down floating-word resets and advances the
 * switch timers. Character positions are projected into the rootHeadBoard plane and kept in
 * characterUIPos, from which head board and floating-word positions are offset. Game state is read
 * from, and actions sent to, BattleSystem.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alchemy
{
    public class BattleSceneView : MonoBehaviour
    {
        /// <summary>
        /// Hide shows no default boards; DisplayShort shows defaultHBList and schedules
        /// HeadBoardSwitchHide after 5 seconds; DisplayLong shows defaultHBList with no timeout and
        /// is not overridden by ShowCharacterInAction. Boards in priorityHBList ignore all three.
        /// </summary>
        public enum HeadBoardDisplayEnum { Hide, DisplayShort, DisplayLong }

        /// <summary>
        /// Applied to every board by UpdateHeadBoardState: Simple hides the health numbers and name
        /// and shows small buff icons, Detailed does the reverse.
        /// </summary>
        public enum HeadBoardInfoStateEnum
        {
            Simple, Detailed
        }

        public RectTransform rootQueue;
        public RectTransform tempQueue;
        public RectTransform rootSkillFrame;
        public RectTransform tempSkilll;
        public RectTransform rootSkills;
        public RectTransform sprSkillDrag;
        public UIDragBoard btnSwitch;
        public UIHeadBoard tempHeadBoard;
        public RectTransform rootHeadBoard;
        public UIFloatingWordBoard floatingWordBoard;
        public UIDragBoard emptyClickBoard;
        public BattleTipView battleTipView;
        public RectTransform rootActingText;
        public Text textActing;
        public Button btnLastSkillPage;
        public Button btnNextSkillPage;
        public AutoSkillSettingView autoSkillSettingView;
        public Button btnAutoFight;
        public Button btnEscape;
        public UIDragBoard btnLock;

        /// <summary>
        /// Each character's screen position converted into a world point on the rootHeadBoard
        /// rectangle; head boards sit 60 above it and floating words start at +10, +100 from it.
        /// </summary>
        private Dictionary<CharacterComponent, Vector3> characterUIPos;
        /// <summary>
        /// Inverse of queueSprCharacterDict; the two are filled together in InitCharacterQueue and
        /// emptied together only when the fade-out in RemoveCharacterQueue completes.
        /// </summary>
        private Dictionary<CharacterComponent, RectTransform> queueCharacterSprDict;
        private Dictionary<RectTransform, CharacterComponent> queueSprCharacterDict;

        /// <summary>
        /// Read from the template in InitData; each queue row takes this height plus 5 pixels of
        /// spacing.
        /// </summary>
        private float queueCellHeight;
        private float queueCellWidth;
        /// <summary>
        /// The first six children of rootSkills; a page of skills is mapped onto these six cells.
        /// </summary>
        private List<Transform> skillCellList;
        private List<SkillData> skillList;
        private CharacterComponent activeCharacter;
        /// <summary>
        /// Page n shows skillList entries 6n to 6n+5.
        /// </summary>
        private int curPageIndex;
        /// <summary>
        /// Compared with Vector2Int.zero to decide whether there is a tile under the mouse, both
        /// when a skill drag ends and when the empty board is clicked.
        /// </summary>
        private Vector2Int mouseOverPos;
        /// <summary>
        /// Index into the whole skillList, not into the page.
        /// </summary>
        private int preUseSkillIndex;

        /// <summary>
        /// True from BeginDragSkill until the left mouse button is released in UpdateSkillDrag.
        /// </summary>
        private bool dragSkill = false;

        #region 头顶板子

        /// <summary>
        /// One board per character; boards taken out in RemoveCharacter go into headBoardPool,
        /// which InitBloodLine draws from before cloning the template.
        /// </summary>
        private Dictionary<CharacterComponent, UIHeadBoard> headBoardDict;
        private Stack<UIHeadBoard> headBoardPool;

        /// <summary>
        /// Only these characters have their boards reprojected every frame; other boards move only
        /// through UpdateAllBloodLinePos or InitAllBloodLines.
        /// </summary>
        private List<CharacterComponent> posUpdatedBloodLine;

        #endregion

        #region  浮动信息

        //浮动信息最后出现的位置
        private Dictionary<CharacterComponent, Vector3> floatingWordPos;
        /// <summary>
        /// Seconds left before a character's floating-word slot returns to its base position; set
        /// to 2 by each new word.
        /// </summary>
        private Dictionary<CharacterComponent, float> floatingWordResetCountDown;
        /// <summary>
        /// Characters whose countdown is running; PlayFloatingWord adds each at most once.
        /// </summary>
        private List<CharacterComponent> floatingWordResettingList;

        #endregion

        #region 角色信息末班相关变量

        /// <summary>
        /// Boards shown in DisplayShort and DisplayLong when priorityHBList is empty.
        /// </summary>
        private List<CharacterComponent> defaultHBList;
        /// <summary>
        /// When non-empty, exactly these boards are shown, whatever the display mode.
        /// </summary>
        private List<CharacterComponent> priorityHBList;

        #endregion

        #region 点击相关变量

        /// <summary>
        /// Set by a first click; a second release within 0.5 seconds counts as a double click, and
        /// SwitchUpdate clears the flag after 3 seconds.
        /// </summary>
        private bool switchClickOnce;
        private float switchAfterClickOnceTime;
        /// <summary>
        /// Set when the pointer leaves the switch button; a release after that skips click
        /// handling.
        /// </summary>
        private bool switchBtnExit;
        /// <summary>
        /// Time the switch button has been held; past 0.6 seconds the lock button appears.
        /// </summary>
        private float switchDownTime;
        /// <summary>
        /// True from press until release or until the lock button has been shown.
        /// </summary>
        private bool waitForLock;
        /// <summary>
        /// True while the pointer is over the lock button; releasing there locks the boards in
        /// DisplayLong.
        /// </summary>
        private bool mouseOverLock;

        private HeadBoardDisplayEnum headBoardDisplayEnum;
        private HeadBoardInfoStateEnum headBoardInfoStateEnum;

        #endregion

        /// <summary>
        /// InitData goes first because InitView, the callbacks wired in InitEvent and every later
        /// method index the collections it creates.
        /// </summary>
        public void InitViewLogic()
        {
            InitData();
            InitView();
            InitEvent();
            InitChildView();
        }

        /// <summary>
        /// The auto-skill view is configured here but left inactive; UpdateAutoSkillView opens it
        /// when automatic release is on.
        /// </summary>
        public void InitChildView()
        {
            battleTipView.InitViewLogic();
            autoSkillSettingView.InitViewLogic();

            autoSkillSettingView.SetTotalBG(false);
            autoSkillSettingView.SetTip("自动战斗中");
            autoSkillSettingView.SetSwitchBtn(false);
            autoSkillSettingView.gameObject.SetActive(false);
        }

        /// <summary>
        /// The templates are hidden because they are only cloned; each clone is activated
        /// explicitly when it is used.
        /// </summary>
        public void InitView()
        {
            tempQueue.gameObject.SetActive(false);
            tempSkilll.gameObject.SetActive(false);
            sprSkillDrag.gameObject.SetActive(false);

            floatingWordBoard.gameObject.SetActive(true);
            floatingWordBoard.Init();

            battleTipView.gameObject.SetActive(false);

            tempHeadBoard.gameObject.SetActive(false);

            rootActingText.gameObject.SetActive(false);

            btnLock.gameObject.SetActive(false);
        }

        public void InitData()
        {
            skillCellList = new List<Transform>();
            // rootSkills must have at least six children; the page size of 6 is also hard-coded in
            // the paging and highlight code.
            for (int i = 0; i < 6; ++i) {
                skillCellList.Add(rootSkills.GetChild(i));
            }

            skillList = new List<SkillData>();

            headBoardDict = new Dictionary<CharacterComponent, UIHeadBoard>();
            posUpdatedBloodLine = new List<CharacterComponent>();

            characterUIPos = new Dictionary<CharacterComponent, Vector3>();

            floatingWordPos = new Dictionary<CharacterComponent, Vector3>();
            floatingWordResetCountDown = new Dictionary<CharacterComponent, float>();
            floatingWordResettingList = new List<CharacterComponent>();

            queueCharacterSprDict = new Dictionary<CharacterComponent, RectTransform>();
            queueSprCharacterDict = new Dictionary<RectTransform, CharacterComponent>();

            defaultHBList = new List<CharacterComponent>();
            priorityHBList = new List<CharacterComponent>();

            // Read before any clone is resized, so later rows use the template's own size.
            queueCellHeight = tempQueue.sizeDelta.y;
            queueCellWidth = tempQueue.sizeDelta.x;

            headBoardPool = new Stack<UIHeadBoard>();
        }

        private void InitEvent()
        {
            btnSwitch.pointDownCB += SwitchPointDown;
            btnSwitch.pointUpCB += SwitchPointUp;
            btnSwitch.pointExitCB += SwitchPointExit;
            // These flags only track hover; the lock itself is applied in SwitchPointUp.
            btnLock.pointEnterCB += (a) => { mouseOverLock = true; };
            btnLock.pointExitCB += (a) => { mouseOverLock = false; };

            emptyClickBoard.pointDownCB += OnEmptyBoardClick;
            // Dragging the empty board moves the camera, so every character's board is tracked for
            // the duration of the drag and untracked when it ends.
            emptyClickBoard.beginDragCB += (a) => {
                foreach (var item in BattleSystem.Instance.battleData.characterList) {
                    AddBloodLinePosUpdate(item);
                }
                BattleSystem.Instance.moveCamera = true;
            };
            emptyClickBoard.endDragCB += (a) => {
                foreach (var item in BattleSystem.Instance.battleData.characterList) {
                    RemoveBloodLinePosUpdate(item);
                }
                BattleSystem.Instance.moveCamera = false;
            };

            btnAutoFight.onClick.AddListener(() => { BattleSystem.Instance.SwitchSkillAutoRelease(); });
            // Paging buttons are hidden at the first and last page by UpdateCharacterSkillBoard,
            // which keeps the page index in range.
            btnLastSkillPage.onClick.AddListener(() => { UpdateCharacterSkillBoard(curPageIndex - 1); });
            btnNextSkillPage.onClick.AddListener(() => { UpdateCharacterSkillBoard(curPageIndex + 1); });
            btnEscape.onClick.AddListener(() => { BattleSystem.Instance.BattleEscape(); });
        }

        public void OpenView()
        {
            // Positions are computed first because ResetAllFloatingWordPos and InitAllBloodLines
            // read characterUIPos.
            gameObject.SetActive(true);
            UpdateAllCharacterUIPos();
            ResetAllFloatingWordPos();
            InitAllBloodLines();
            UpdateAutoSkillView();
        }

        public void EndBattle()
        {
            // Floating words and both display lists are cleared; head boards and queue cells are
            // left in their dictionaries.
            floatingWordBoard.WriteOffAllFloatingWord();

            defaultHBList.Clear();
            priorityHBList.Clear();

            autoSkillSettingView.CloseView();
        }

        void Update()
        {
            UpdateSkillDrag();

            UpdateBloodLinePos();
            CheckResetFloatingWordPos();

            SwitchUpdate();
        }

        /// <summary>
        /// WorldToScreenPoint uses the main camera, and the null camera passed to
        /// ScreenPointToWorldPointInRectangle is what Unity expects for a Screen Space Overlay
        /// canvas; despite its name, localPoint is a world point on rootHeadBoard.
        /// </summary>
        private void UpdateAllCharacterUIPos()
        {
            characterUIPos.Clear();
            foreach (CharacterComponent item in BattleSystem.Instance.GetAllCharacters()) {
                Entity entity = item.GetEntity();
                Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, entity.transform.position);
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rootHeadBoard, screenPos, null, out var localPoint);
                characterUIPos[item] = localPoint;
            }
        }

        public void RemoveCharacter(CharacterComponent character)
        {
            // The character must have a head board and a queue cell, since these lookups use the
            // indexer; the board is reset and pooled rather than destroyed.
            headBoardDict[character].gameObject.SetActive(false);
            headBoardDict[character].ResetHeadBoard();
            headBoardPool.Push(headBoardDict[character]);
            headBoardDict.Remove(character);
            characterUIPos.Remove(character);
            floatingWordResettingList.Remove(character);

            RemoveCharacterQueue(character);

            defaultHBList.Remove(character);
            priorityHBList.Remove(character);
        }

        public void UpdateAutoSkillView()
        {
            // The button label toggles between two texts by the current automatic-release state,
            // and the character tip is hidden while auto mode is on.
            Text text = btnAutoFight.GetComponentInChildren<Text>();
            if(BattleSystem.Instance.autoReleaseSkill) {
                battleTipView.HideCharacterTip();
                autoSkillSettingView.OpenView();
                text.text = "控";
            } else {
                if (autoSkillSettingView.gameObject.activeSelf) {
                    autoSkillSettingView.CloseView();
                }
                text.text = "挂";
            }
        }

        public void InitCharacterQueue(List<CharacterComponent> characterQueue)
        {
            // Cells are created only for characters not yet in the queue; every character is then
            // re-placed. Row i sits at y = 250 - (h + 5) * i, so with h = 40 row 0 is at 250 and
            // row 2 at 160; row 0 is also widened by 10.
            for (int i = 0; i < characterQueue.Count; ++i) {
                CharacterComponent character = characterQueue[i];
                if (!queueCharacterSprDict.ContainsKey(character)) {
                    RectTransform cell = GameObject.Instantiate<RectTransform>(tempQueue, rootQueue);
                    queueCharacterSprDict[character] = cell;
                    queueSprCharacterDict[cell] = character;
                    cell.GetComponentInChildren<Text>().text = character.charName;
                    cell.gameObject.SetActive(true);
                }
                queueCharacterSprDict[character].SetSiblingIndex(i);
                queueCharacterSprDict[character].localPosition = new Vector3(0, -(queueCellHeight + 5) * i + 250);
                if (i == 0) {
                    queueCharacterSprDict[character].sizeDelta = new Vector2(queueCellWidth + 10, queueCellHeight);
                }
            }
        }

        public void QueueMoveToRightPlace(List<CharacterComponent> characterQueue)
        {
            // Same layout as InitCharacterQueue, animated over 0.5 seconds; every character in the
            // list must already have a cell.
            for (int i = 0; i < characterQueue.Count; ++i) {
                CharacterComponent character = characterQueue[i];
                queueCharacterSprDict[character].SetSiblingIndex(i);
                queueCharacterSprDict[character].DOLocalMove(new Vector3(0, -(queueCellHeight + 5) * i + 250), 0.5f);
                if (i == 0) {
                    queueCharacterSprDict[character].DOSizeDelta(new Vector2(queueCellWidth + 10, queueCellHeight), 0.5f);
                }
            }
        }

        public void ReputHeadIntoQueue(CharacterComponent character, int newPlace, List<CharacterComponent> characterQueue)
        {
            // The cell returns to normal width, slides left to x = -130 while fading out, then
            // jumps while invisible to row newPlace, fades to 0.7 alpha, and QueueMoveToRightPlace
            // slides every cell back to x = 0 in its row.
            RectTransform rect = queueCharacterSprDict[character];
            rect.sizeDelta = new Vector2(queueCellWidth, queueCellHeight);
            rect.DOLocalMoveX(-130, 0.5f);

            PlayQueueFade(rect, 0, 0.5f, delegate () {
                queueCharacterSprDict[character].localPosition = new Vector3(-130, -(queueCellHeight + 5) * newPlace + 250);
                PlayQueueFade(queueCharacterSprDict[character], 0.7f, 0.2f, null);

                QueueMoveToRightPlace(characterQueue);
            });
        }

        public void RemoveCharacterQueue(CharacterComponent character)
        {
            // The dictionary entries stay until the 0.5-second fade ends, so queue updates during
            // that time still find the cell; it is destroyed in the callback.
            RectTransform rect = queueCharacterSprDict[character];
            rect.DOLocalMoveX(-50, 0.5f);

            PlayQueueFade(rect, 0, 0.5f, () => {
                queueCharacterSprDict.Remove(character);
                queueSprCharacterDict.Remove(rect);
                GameObject.Destroy(rect.gameObject);
            });
        }

        //value: 0=透明，1=不透明
        public void PlayQueueFade(RectTransform cell, float value, float duration, TweenCallback callback)
        {
            // The cell needs at least three children holding an Image, an Image and a Text; the
            // callback is attached only to the text tween, which has the same duration as the
            // other two.
            Image headImg = cell.GetChild(0).GetComponentInChildren<Image>();
            Image image = cell.GetChild(1).GetComponentInChildren<Image>();
            Text text = cell.GetChild(2).GetComponentInChildren<Text>();

            headImg.DOFade(value, duration);
            image.DOFade(value, duration);
            text.DOFade(value, duration).OnComplete(callback);
        }

        public void UpdateCharacterSkillBoard(int pageIndex)
        {
            // With 8 skills, page 1 shows indices 6 and 7 and hides four cells; the previous
            // button shows because 1 > 0, and the next button hides because 12 >= 8.
            curPageIndex = pageIndex;

            OpenSkillBoard();

            for (int i = 0; i < 6; i++) {
                int skillIndex = pageIndex * 6 + i;
                if (skillIndex >= skillList.Count) {
                    skillCellList[i].gameObject.SetActive(false);
                } else {
                    skillCellList[i].gameObject.SetActive(true);
                    skillCellList[i].Find("textName").GetComponent<Text>().text = skillList[skillIndex].GetShortName();
                    skillCellList[i].Find("bg01").GetComponent<Image>().color = skillList[skillIndex].GetIconColor();
                    Image bg02Img = skillCellList[i].Find("bg02").GetComponent<Image>();
                    // Skills releasable this round get a white background, the rest grey.
                    if (skillList[skillIndex].IsReleasableThisRound(activeCharacter)) {
                        bg02Img.color = new Color(1, 1, 1);
                    } else {
                        bg02Img.color = new Color32(172, 172, 172, 255);
                    }

                    UIDragBoard btn = skillCellList[i].Find("btn").GetComponent<UIDragBoard>();
                    // Handlers are assigned with = so each page replaces the previous page's
                    // handlers, and skillIndex is declared inside the loop so each lambda keeps
                    // its own value.
                    btn.beginDragCB = (a) => BeginDragSkill(skillIndex);
                    btn.pointDownCB = (a) => DisplaySkillInfo(skillIndex);
                }
            }

            btnLastSkillPage.gameObject.SetActive(pageIndex > 0);
            btnNextSkillPage.gameObject.SetActive((pageIndex + 1) * 6 < skillList.Count);
        }

        public void UpdateCharacterSkillBoard(CharacterComponent activeCharacter)
        {
            this.activeCharacter = activeCharacter;
            // skillList refers to the character's own list, and the board restarts at page 0.
            skillList = activeCharacter.releasableSkillList;

            UpdateCharacterSkillBoard(0);
        }

        public void SetMouseOverPos(Vector2Int pos)
        {
            mouseOverPos = pos;
        }

        public void BeginDragSkill(int index)
        {
            // Only skills releasable this round start a drag; other presses do nothing here.
            if (skillList[index].IsReleasableThisRound(activeCharacter)) {
                preUseSkillIndex = index;
                sprSkillDrag.gameObject.SetActive(true);
                dragSkill = true;

                FormatPreUseSkill();

                BattleSystem.Instance.SetPreUseSkill(skillList[preUseSkillIndex]);
            }
        }

        private void UpdateSkillDrag()
        {
            if (dragSkill) {
                // Releasing the left button anywhere on screen ends the drag, not only over the
                // skill bar.
                sprSkillDrag.position = Input.mousePosition;
                if (Input.GetMouseButtonUp(0)) {
                    dragSkill = false;
                    sprSkillDrag.gameObject.SetActive(false);
                    EndDragSkill();
                }
            }
        }

        private void FormatPreUseSkill()
        {
            // Highlights the cell of the dragged skill; a page holds six, so skill index 8 is in
            // cell 2. FormatNoPreUseSkill later resets every cell to white, which also clears the
            // greyed-out state.
            Image bg02Img = skillCellList[preUseSkillIndex % 6].Find("bg02").GetComponent<Image>();
            bg02Img.color = new Color32(229, 229, 189, 255);
        }

        private void FormatNoPreUseSkill()
        {
            for (int i = 0; i < skillCellList.Count; i++) {
                Image bg02Img = skillCellList[i].Find("bg02").GetComponent<Image>();
                bg02Img.color = new Color32(255, 255, 255, 255);
            }
        }

        private void DisplaySkillInfo(int skillIndex)
        {
            // Shown on pointer down, with numbers computed from the active character's attributes.
            string name = skillList[skillIndex].GetName();
            string info = skillList[skillIndex].GetActualNumberDescription(activeCharacter.attribute);

            battleTipView.ShowWord(name, info, null);
        }

        private void EndDragSkill()
        {
            // A target is chosen only when a tile is under the mouse; the highlight, tip and
            // pre-use state are cleared either way.
            if (mouseOverPos != Vector2Int.zero) {
                BattleSystem.Instance.SkillSelectTarget(mouseOverPos);
            }

            FormatNoPreUseSkill();

            HideCharacterTip();

            BattleSystem.Instance.EndPreUseSkill();
        }

        public void ShowActingWord(string word)
        {
            rootActingText.gameObject.SetActive(true);
            textActing.text = word;
            // Forces the layout so the text's size is current this frame before the background is
            // sized to it plus 40 pixels of width.
            LayoutRebuilder.ForceRebuildLayoutImmediate(textActing.rectTransform);
            rootActingText.sizeDelta = textActing.rectTransform.sizeDelta + new Vector2(40, 0);
        }

        public void HideActingWord()
        {
            rootActingText.gameObject.SetActive(false);
        }

        public void InitAllBloodLines()
        {
            // Positions are only computed here if OpenView has not already filled them.
            if (characterUIPos.Count == 0) {
                UpdateAllCharacterUIPos();
            }

            foreach (CharacterComponent item in BattleSystem.Instance.GetAllCharacters()) {
                InitBloodLine(item);
            }

            // Each character with a board must also have an entry in characterUIPos, since it is
            // read through the indexer.
            foreach (CharacterComponent item in headBoardDict.Keys) {
                headBoardDict[item].transform.position = characterUIPos[item] + new Vector3(0, 60, 0);
                headBoardDict[item].SetName(item.charName);
                headBoardDict[item].InitBloodLine(item.attribute.maxHealth, item.attribute.health, item.attribute.sheild);
            }

            UpdateHeadBoardState();
            UpdateHeadBoardDisplay();
        }

        //更新角色的Sheild和Health值显示
        public void UpdateBloodLineValue(CharacterComponent characterComponent)
        {
            // Characters without a board are skipped rather than treated as an error.
            if (!headBoardDict.ContainsKey(characterComponent)) {
                return;
            }

            headBoardDict[characterComponent].UpdateState(characterComponent.attribute.health, characterComponent.attribute.sheild);
        }

        //更新角色头顶信息板的位置
        public void UpdateBloodLinePos(CharacterComponent characterComponent)
        {
            if (!headBoardDict.ContainsKey(characterComponent)) {
                return;
            }

            Entity entity = characterComponent.GetEntity();
            Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, entity.transform.position);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rootHeadBoard, screenPos, null, out var localPoint);

            // Besides moving the board, this refreshes characterUIPos and resets the floating-word
            // slot to its base, so any stacking offset is discarded each time a tracked board is
            // updated.
            headBoardDict[characterComponent].transform.position = localPoint + new Vector3(0, 60, 0);
            characterUIPos[characterComponent] = localPoint;
            floatingWordPos[characterComponent] = characterUIPos[characterComponent] + new Vector3(10, 100, 0);
        }

        private void InitBloodLine(CharacterComponent characterComponent)
        {
            // Boards already assigned are kept; a pooled board was reset when it was removed.
            if (!headBoardDict.ContainsKey(characterComponent)) {
                if (headBoardPool.Count > 0) {
                    headBoardDict[characterComponent] = headBoardPool.Pop();
                } else {
                    headBoardDict[characterComponent] = GameObject.Instantiate(tempHeadBoard, rootHeadBoard).GetComponent<UIHeadBoard>();
                }

                headBoardDict[characterComponent].gameObject.SetActive(true);
            }
        }

        private void UpdateBloodLinePos()
        {
            foreach (CharacterComponent item in posUpdatedBloodLine) {
                UpdateBloodLinePos(item);
            }
        }

        public void UpdateAllBloodLinePos()
        {
            foreach (CharacterComponent item in headBoardDict.Keys) {
                UpdateBloodLinePos(item);
            }
        }

        public void AddBloodLinePosUpdate(CharacterComponent character)
        {
            posUpdatedBloodLine.Add(character);
        }

        public void RemoveBloodLinePosUpdate(CharacterComponent character)
        {
            posUpdatedBloodLine.Remove(character);
        }

        /// <summary>
        /// The character must have a head board.
        /// </summary>
        public void UpdateBuff(CharacterComponent character)
        {
            headBoardDict[character].UpdateBuff(character.buffList);
        }

        private void ResetAllFloatingWordPos()
        {
            floatingWordPos.Clear();
            foreach (CharacterComponent item in characterUIPos.Keys) {
                floatingWordPos[item] = characterUIPos[item] + new Vector3(10, 100, 0);
            }
        }

        public void UpdateFloatingWordPos(CharacterComponent characterComponent)
        {
            // Each word moves the next slot 30 up and 30 toward x = 0: from (200, 300) the slots
            // go to (170, 330), then (140, 360). The character must have an entry in
            // floatingWordPos.
            if (floatingWordPos[characterComponent].x > 0) {
                floatingWordPos[characterComponent] += new Vector3(-30, 30, 0);
            } else {
                floatingWordPos[characterComponent] += new Vector3(30, 30, 0);
            }
        }

        public void ResetFloatingWordPos(CharacterComponent characterComponent)
        {
            // Characters removed by RemoveCharacter have no UI position, so their slot is left
            // unchanged.
            if (characterUIPos.ContainsKey(characterComponent)) {
                floatingWordPos[characterComponent] = characterUIPos[characterComponent] + new Vector3(10, 100, 0);
            }
        }

        public void PlayFloatingWord(CharacterComponent characterComponent, int number, FloatingWordTypeEnum floatingWordType)
        {
            // Words played within 2 seconds of each other stack diagonally; 2 seconds after the
            // last one, the slot returns to its base.
            floatingWordBoard.PlayFloatingWord(floatingWordPos[characterComponent], number, floatingWordType);
            UpdateFloatingWordPos(characterComponent);

            floatingWordResetCountDown[characterComponent] = 2;
            if (!floatingWordResettingList.Contains(characterComponent)) {
                floatingWordResettingList.Add(characterComponent);
            }
        }

        public void CheckResetFloatingWordPos()
        {
            if (floatingWordResettingList.Count > 0) {
                // Iterating backwards lets RemoveAt(i) run without skipping the next entry.
                for (int i = floatingWordResettingList.Count - 1; i >= 0; --i) {
                    CharacterComponent item = floatingWordResettingList[i];
                    floatingWordResetCountDown[item] -= Time.deltaTime;
                    if (floatingWordResetCountDown[item] <= 0) {
                        ResetFloatingWordPos(item);
                        floatingWordResettingList.RemoveAt(i);
                    }
                }
            }
        }

        public void ClearFloatWord()
        {
        }

        //添加需要优先显示的角色头顶信息板
        public void AddPriorityHBList(CharacterComponent character)
        {
            // A character already in the list is ignored, so the board is not refreshed twice.
            if (priorityHBList.Contains(character)) {
                return;
            }
            priorityHBList.Add(character);
            UpdateHeadBoardDisplay();
        }

        //Batch添加需要优先显示的角色头顶信息板
        public void AddPriorityHBList(List<CharacterComponent> characters)
        {
            // Unlike the single overload this does not check for duplicates; a board listed twice
            // is simply activated twice.
            priorityHBList.AddRange(characters);
            UpdateHeadBoardDisplay();
        }

        //移除需要优先显示的角色头顶信息板
        public void ClearPriorityHBList()
        {
            priorityHBList.Clear();
            UpdateHeadBoardDisplay();
        }

        public void SetHeadBoardDisplay(HeadBoardDisplayEnum state)
        {
            // Only the display mode changes; the info state is left as it was.
            headBoardDisplayEnum = state;
            UpdateHeadBoardDisplay();
        }

        //轮到某个角色行动
        public void ShowCharacterInAction(CharacterComponent character)
        {
            // Unless locked in DisplayLong, only the acting character's board is shown, and it
            // hides after 5 seconds.
            if (headBoardDisplayEnum != HeadBoardDisplayEnum.DisplayLong) {
                defaultHBList.Clear();
                defaultHBList.Add(character);
                headBoardDisplayEnum = HeadBoardDisplayEnum.DisplayShort;
                UpdateHeadBoardState();
                UpdateHeadBoardDisplay();
            }
        }

        public void UpdateHeadBoardDisplay()
        {
            //优先显示的角色头顶板不受默认显示控制，永远显示
            CancelInvoke("HeadBoardSwitchHide");
            foreach (CharacterComponent item in headBoardDict.Keys) {
                headBoardDict[item].gameObject.SetActive(false);
            }
            if (priorityHBList.Count > 0) {
                foreach (var item in priorityHBList) {
                    headBoardDict[item].gameObject.SetActive(true);
                }
            } else {
                if (headBoardDisplayEnum == HeadBoardDisplayEnum.DisplayShort) {
                    Invoke("HeadBoardSwitchHide", 5);
                    if (defaultHBList.Count > 0) {
                        foreach (var item in defaultHBList) {
                            headBoardDict[item].gameObject.SetActive(true);
                        }
                    }
                } else if (headBoardDisplayEnum == HeadBoardDisplayEnum.DisplayLong) {
                    if (defaultHBList.Count > 0) {
                        foreach (var item in defaultHBList) {
                            headBoardDict[item].gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        public void UpdateHeadBoardState()
        {
            // Applied to every board, including hidden ones, so a board shows the current state as
            // soon as it is activated.
            if (headBoardInfoStateEnum == HeadBoardInfoStateEnum.Simple) {
                foreach (CharacterComponent item in headBoardDict.Keys) {
                    headBoardDict[item].HideHealthNumberBoard();
                    headBoardDict[item].HideNameBoard();
                    headBoardDict[item].DisplaySmallBuff();
                }
            } else if (headBoardInfoStateEnum == HeadBoardInfoStateEnum.Detailed) {
                foreach (CharacterComponent item in headBoardDict.Keys) {
                    headBoardDict[item].DisplayHealthNumberBoard();
                    headBoardDict[item].DisplayNameBoard();
                    headBoardDict[item].HideSmallBuff();
                }
            }
        }

        public void OpenSkillBoard()
        {
            rootSkillFrame.gameObject.SetActive(true);
        }

        public void CloseSkillBoard()
        {
            rootSkillFrame.gameObject.SetActive(false);
        }

        private void SwitchPointDown(PointerEventData eventData)
        {
            // Starts the long-press timer and clears the exit and lock-hover flags from the
            // previous press.
            switchBtnExit = false;
            waitForLock = true;
            switchDownTime = 0;
            mouseOverLock = false;
        }

        private void SwitchPointUp(PointerEventData eventData)
        {
            // From Hide, a first click shows every board briefly in Simple form; a second click
            // within 0.5 seconds switches them to Detailed. A second click after 0.5 but before 3
            // seconds is treated as a new first click and toggles again.
            if (!switchBtnExit) {
                if (switchClickOnce && switchAfterClickOnceTime <= 0.5) {
                    switchClickOnce = false;
                    DisplayDetail();
                } else {
                    switchClickOnce = true;
                    switchAfterClickOnceTime = 0;
                    // Every board, once each, however often the button is clicked.
                    defaultHBList.Clear();
                    defaultHBList.AddRange(headBoardDict.Keys);
                    SwitchDetailHideAndDisplay();
                }
            }
            waitForLock = false;

            // Runs after click handling, so releasing over the lock button overrides the click's
            // mode with DisplayLong; the button blinks four times before hiding.
            if (mouseOverLock) {
                Image img = btnLock.GetComponent<Image>();
                img.color = new Color32(56, 56, 56, 30);
                img.DOFade(0.8f, 0.15f).SetLoops(4).OnComplete(() => {
                    btnLock.gameObject.SetActive(false);
                });
                headBoardDisplayEnum = HeadBoardDisplayEnum.DisplayLong;
                UpdateHeadBoardDisplay();
            } else {
                btnLock.gameObject.SetActive(false);
            }
        }

        private void SwitchPointExit(PointerEventData eventData)
        {
            switchBtnExit = true;
        }

        private void SwitchUpdate()
        {
            if (waitForLock) {
                switchDownTime += Time.deltaTime;
                // waitForLock is cleared so the lock button slides in only once per press, from y
                // = 310 to 210 over 0.2 seconds.
                if (switchDownTime > 0.6f) {
                    waitForLock = false;
                    btnLock.gameObject.SetActive(true);
                    btnLock.transform.localPosition = new Vector3(-715, 310, 0);
                    btnLock.transform.DOLocalMoveY(210, 0.2f);
                }
            }
            if (switchClickOnce) {
                switchAfterClickOnceTime += Time.deltaTime;
                if (switchAfterClickOnceTime > 3) {
                    switchClickOnce = false;
                    switchAfterClickOnceTime = 0;
                }
            }
        }

        private void SwitchDetailHideAndDisplay()
        {
            // Hide turns into DisplayShort and keeps the info state; either display mode turns
            // into Hide and Simple, so a click also releases a DisplayLong lock.
            if (headBoardDisplayEnum == HeadBoardDisplayEnum.Hide) {
                headBoardDisplayEnum = HeadBoardDisplayEnum.DisplayShort;
            } else if (headBoardDisplayEnum == HeadBoardDisplayEnum.DisplayShort) {
                headBoardDisplayEnum = HeadBoardDisplayEnum.Hide;
                headBoardInfoStateEnum = HeadBoardInfoStateEnum.Simple;
            } else if (headBoardDisplayEnum == HeadBoardDisplayEnum.DisplayLong) {
                headBoardDisplayEnum = HeadBoardDisplayEnum.Hide;
                headBoardInfoStateEnum = HeadBoardInfoStateEnum.Simple;
            }
            UpdateHeadBoardState();
            UpdateHeadBoardDisplay();
        }

        private void DisplayDetail()
        {
            headBoardDisplayEnum = HeadBoardDisplayEnum.DisplayShort;
            headBoardInfoStateEnum = HeadBoardInfoStateEnum.Detailed;
            UpdateHeadBoardState();
            UpdateHeadBoardDisplay();
        }

        /// <summary>
        /// Called by name through Invoke, so renaming this method stops the 5-second hide without
        /// any compile error.
        /// </summary>
        private void HeadBoardSwitchHide()
        {
            headBoardDisplayEnum = HeadBoardDisplayEnum.Hide;
            headBoardInfoStateEnum = HeadBoardInfoStateEnum.Simple;
            UpdateHeadBoardState();
            UpdateHeadBoardDisplay();
        }

        public void ShowCharacterTip(CharacterComponent character)
        {
            battleTipView.ShowCharacterTip(character);
        }

        public void HideCharacterTip()
        {
            battleTipView.HideCharacterTip();
        }

        public void OnEmptyBoardClick(PointerEventData eventData)
        {
            // The zero check comes first, so the map lookup only runs when a tile is under the
            // mouse.
            if (mouseOverPos == Vector2Int.zero || BattleSystem.Instance.battleData.mapCharaterDict[mouseOverPos] == null) {
                HideCharacterTip();
                BattleSystem.Instance.OnClickCharacter(null);
            }
        }
    }
}

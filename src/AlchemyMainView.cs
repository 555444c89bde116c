/*
 * Runs an alchemy crafting screen. The player picks a loop map in make or improve mode and fills
 * its base material slots; improve mode adds a rework slot. The player then feeds bag items into
 * loop slots, and each input rebuilds the preview of the result item from scratch. Taken items
 * live in inputList, baseItem and materialItemInputDict; going back returns them to the bag, and a
 * confirmed mix consumes them and adds the result to the bag. InitViewLogic must run before
 * OpenView, because it creates the collections and wires every handler the buttons call.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Alchemy {
    public class AlchemyMainView : MonoBehaviour {

        public LoopMapSelectViewTwo loopMapSelectView;

        public AlchemyLoopView alchemyLoopView;

        public BagView bagView;

        public ItemDetailView itemDetailView;

        public AlchemyMixSelectView alchemyMixSelectView;

        public RectTransform rootMix;

        public Button btnDetailBG;

        public RectTransform rootInputLimit;

        public Text textInput;

        AlchemySystem alchemySystem;

        int selectMapID;

        ConfigLoopMap configLoopMap;

        int selectLoopIndex;

        /// <summary>
        /// Items taken out of the bag for this run, base materials and loop inputs alike; the
        /// rework item is kept apart in baseItem.
        /// </summary>
        List<Item> inputList;

        Item resultItem;

        /// <summary>
        /// Copies of the result added on confirm; set from config in UpdateResult and raised by
        /// ResultCount grades.
        /// </summary>
        int resultCount;

        List<EffectGrade> activeEffectGrade;

        /// <summary>
        /// Given back to the bag on exit and cleared on confirm, like inputList.
        /// </summary>
        List<Item> unlockItems;

        /// <summary>
        /// Set by whichever map button was pressed, before SelectLoopMap reads it.
        /// </summary>
        bool isImprove;

        /// <summary>
        /// Rework item in improve mode; it is not in inputList, so its quality counts only through
        /// its alchemy record weighting.
        /// </summary>
        Item baseItem;

        /// <summary>
        /// InitData must come first, because the event handlers and ChangeSelectMaterialIndex use
        /// the lists and dictionaries it creates.
        /// </summary>
        public void InitViewLogic () {
            InitData ();
            InitChildView ();
            InitEvent ();
        }

        void InitData () {
            alchemySystem = AlchemySystem.Instance;
            inputList = new List<Item> ();
            activeEffectGrade = new List<EffectGrade> ();
            unlockItems = new List<Item> ();
            materialItemInputDict = new Dictionary<int, Item> ();
            materialInputLimitDict = new Dictionary<int, LoopInputLimit> ();
        }

        public void InitChildView () {
            loopMapSelectView.InitViewLogic ();
            loopMapSelectView.gameObject.SetActive (true);

            alchemyLoopView.InitViewLogic ();
            alchemyLoopView.gameObject.SetActive (true);
            // Parks the loop view at the same off-screen spot HideAlchemyLoopView tweens to, so it
            // is active but out of sight until DisplayAlchemyLoopView.
            alchemyLoopView.transform.localPosition = new Vector3 (0, 1000f, 0f);

            bagView.InitViewLogic ();
            // Starts the bag at the hidden x of 1200 that HideBagView uses; showing and hiding
            // only move it.
            bagView.transform.localPosition = new Vector3 (1200, 0, 0);
            bagView.gameObject.SetActive (true);

            itemDetailView.InitViewLogic ();
            rootMix.gameObject.SetActive (false);

            alchemyMixSelectView.InitViewLogic ();
            alchemyMixSelectView.gameObject.SetActive (false);

            // Parents the input-limit label to the bag so it slides with the bag's tweens.
            rootInputLimit.SetParent (bagView.transform);
            rootInputLimit.localPosition = new Vector3 (0, 195f, 0f);
        }

        public void InitEvent () {
            // Both buttons share SelectLoopMap; isImprove must be set first because
            // ResetBaseMaterial and alchemyLoopView.OpenView read it.
            loopMapSelectView.btnMake.onClick.AddListener (() => {
                isImprove = false;
                SelectLoopMap ();
            });
            loopMapSelectView.btnImprove.onClick.AddListener (() => {
                isImprove = true;
                SelectLoopMap ();
            });
            loopMapSelectView.btnExit.onClick.AddListener (ViewManager.Instance.OpenBeginView);

            alchemyLoopView.loopClickFun += OnClickLoop;
            alchemyLoopView.btnExit.onClick.AddListener (AlchemyLoopViewBack);
            alchemyLoopView.btnMix.onClick.AddListener (AlchemyMix);

            btnDetailBG.onClick.AddListener (HideItemMixView);

            bagView.ItemConfirmFun += InputItem;

            alchemyMixSelectView.confirmFun += AlchemySelectConfirmFun;

            alchemyLoopView.materialClickFun += ChangeSelectMaterialIndex;

            // Leaving the base stage sends later bag confirms from InputItem to
            // InputAlchemyLoopItem.
            alchemyLoopView.nextStateCB += () => {
                isBaseMaterialStage = false;
                GameEventSystem.Instance.CheckGameEvent (GameEventTriggerEnum.StartAlchemyLoop);
            };
        }

        public void OpenView () {
            loopMapSelectView.OpenView ();
        }

        void SelectLoopMap () {
            selectMapID = loopMapSelectView.GetSelectID ();
            // A result of -1 means no map is selected, and nothing is changed.
            if (selectMapID == -1) return;
            inputList.Clear ();
            activeEffectGrade.Clear ();
            configLoopMap = AlchemySystem.Instance.loopMapDicts[selectMapID];
            // Puts InputItem in base-material routing for the new run.
            isBaseMaterialStage = true;
            ResetBaseMaterial ();

            // Builds a fresh result from the map's template ID so nothing from an earlier run
            // carries over.
            resultItem = new Item ();
            resultItem.itemID = configLoopMap.resultItemTempID;
            resultItem.ParseDataFromConfig ();

            alchemyLoopView.OpenView (configLoopMap, isImprove);
            alchemyLoopView.UpdateResult (resultItem, resultCount);

            HideSelectLoopMap ();
            DisplayBagView ();
            DisplayAlchemyLoopView ();
            GameEventSystem.Instance.CheckGameEvent (GameEventTriggerEnum.StartAlchemyBase);
        }

        #region Loop

        /// <summary>
        /// A negative index hides the bag. Otherwise the loop's unlock flag decides whether items
        /// can be picked, and the bag is re-sorted by that loop's input limit.
        /// </summary>
        void OnClickLoop (int index) {
            selectLoopIndex = index;
            if (selectLoopIndex >= 0) {
                var loop = alchemyLoopView.GetAlchemyLoopDict () [selectLoopIndex];
                //如果是解锁的视图就显示选择框
                bagView.SetBtnSelectShow (loop.unlock);
                bagView.SortBagList (loop.inputLimit);
                textInput.text = "原材料 " + loop.inputLimit.GetWord ();
                DisplayBagView ();

            } else {
                HideBagView ();
            }
        }

        /// <summary>
        /// Returns every held item straight to the bag list. baseItem is returned on its own
        /// because it is not in inputList, so nothing is added twice. The lists are cleared only
        /// after that.
        /// </summary>
        void AlchemyLoopViewBack () {
            foreach (var item in inputList) {
                ItemSystem.Instance.GetBagList ().Add (item);
            }
            foreach (var item in unlockItems) {
                ItemSystem.Instance.GetBagList ().Add (item);
            }
            if (baseItem != null)
                ItemSystem.Instance.GetBagList ().Add (baseItem);
            inputList.Clear ();
            unlockItems.Clear ();
            baseItem = null;

            HideBagView ();
            HideAlchemyLoopView ();
            DisplaySelectLoopMap ();
            alchemyLoopView.ResetView ();
        }

        /// <summary>
        /// Only opens the choice overlay and hides the previous result detail; the result is
        /// finalized when the select view calls AlchemySelectConfirmFun.
        /// </summary>
        void AlchemyMix () {
            DisplayItemMixView ();
            DisplayMixSelectView ();
            HideMixResult ();
            alchemyMixSelectView.OpenView (resultItem);
        }

        /// <summary>
        /// Finalizes the result. An Equip or Supply item becomes FinishedProduct and also gets
        /// ClothElse unless it is Cloth; anything else becomes HalfFinishedProduct; every result
        /// gets Total. For example, Supply without Cloth gets FinishedProduct, ClothElse and Total.
        /// </summary>
        void AlchemySelectConfirmFun () {
            HideMixSelectView ();

            //处理成品半成品
            if (resultItem.tags.Contains (Item.TagEnum.Equip) || resultItem.tags.Contains (Item.TagEnum.Supply)) {
                resultItem.AddTag (Item.TagEnum.FinishedProduct);
                if (!resultItem.tags.Contains (Item.TagEnum.Cloth))
                    resultItem.AddTag (Item.TagEnum.ClothElse);
            } else resultItem.AddTag (Item.TagEnum.HalfFinishedProduct);

            resultItem.AddTag (Item.TagEnum.Total);

            // The inputs are consumed here, so they are cleared without going back to the bag,
            // unlike in AlchemyLoopViewBack.
            inputList.Clear ();
            unlockItems.Clear ();
            baseItem = null;
            DisplayItemMixView ();
            DisplayMixResult ();
            itemDetailView.UpdateItem (resultItem);
            itemDetailView.SetCount (resultCount);

            // The record is attached before any clones are made.
            resultItem.alchemyRecord = alchemyLoopView.GetAlchemyRecord ();
            // A count of 1 adds the item itself. A count of 3 adds three clones and not the
            // original. A count of zero or below adds an empty list.
            if (resultCount == 1) {
                ItemSystem.Instance.BagAddItems (resultItem);
            } else {
                List<Item> items = new List<Item> ();
                for (int i = 0; i < resultCount; i++) {
                    items.Add (resultItem.Clone ());
                }
                ItemSystem.Instance.BagAddItems (items);
            }
            GameProgressSystem.Instance.UpdateGameProgress (resultItem);

            HideBagView ();
            HideAlchemyLoopView ();
            DisplaySelectLoopMap ();
            alchemyLoopView.ResetView ();
        }
        #endregion

        /// <summary>
        /// Routes a bag pick. In the base stage, slot -1 takes the rework item and any other slot
        /// takes a base material; after the stage, the pick goes to the selected loop.
        /// </summary>
        void InputItem (int index) {
            Item targetItem = bagView.GetItemInSortBag (index);
            if (isBaseMaterialStage) {
                if (materialSelectIndex == -1) {
                    InputBaseItem (targetItem);
                } else {
                    InputBaseMaterial (targetItem);
                }
            } else {
                InputAlchemyLoopItem (targetItem);
            }
        }
        #region 炼制逻辑

        /// <summary>
        /// Rebuilds the result on every input in this order: ID, reset, count, quality average,
        /// input properties and effects, grades, mix callbacks, then the quality, attribute and
        /// normal fix delegates.
        /// </summary>
        void UpdateResult () {
            //处理属性 - 决定ID
            activeEffectGrade = alchemyLoopView.GetActiveEffectGrade ();
            EffectGrade resultIDEffectGrade = null;
            foreach (var effectGrade in activeEffectGrade) {
                if (effectGrade.gradeType == EffectGradeEnum.ResultChannge) {
                    if (resultIDEffectGrade == null) {
                        resultIDEffectGrade = effectGrade;
                    } else if (resultIDEffectGrade.priorirty < effectGrade.priorirty) {
                        resultIDEffectGrade = effectGrade;
                    }
                }
            }
            if (resultIDEffectGrade != null) {
                resultItem.itemID = resultIDEffectGrade.dataParam;
            }
            //固定底料道具本身属性
            // Until the rework item is placed, an improve result is built as a plain mix.
            if (isImprove && baseItem != null) {
                // In improve mode, properties start as a new list holding the base item's property
                // entries, so adding to it leaves the base item's list unchanged.
                resultItem.Reset ();
                resultItem.properties = new List<Item.Property> (baseItem.properties);
            } else {
                resultItem.Reset ();
            }
            //炼制生成数量
            resultCount = configLoopMap.resultItemCount;
            //决策所需修正品质等级
            ResetFixFun ();

            //炼制后1品质修正
            if (isImprove && baseItem != null) {
                // With no inputs, quality is left as Reset set it.
                if (inputList.Count > 0) {
                    // Weighted average: the base item counts its quality once per recorded input,
                    // and each new input counts its quality plus 2. Base 10 with 4 inputs gives
                    // 40; new inputs of quality 6 and 8 give 40+8+10=58; 58/6 truncates to 9.
                    float qualitySum = baseItem.alchemyRecord.inputCount * baseItem.quality;
                    for (int i = 0; i < inputList.Count; i++) {
                        qualitySum += inputList[i].quality + 2;
                    }
                    resultItem.quality = (int) (qualitySum / (inputList.Count + baseItem.alchemyRecord.inputCount));
                }
            } else {
                float qualitySum = 0;
                if (inputList.Count > 0) {
                    for (int i = 0; i < inputList.Count; i++) {
                        qualitySum += inputList[i].quality + 2;
                    }
                    // Average of quality plus 2, truncated. Inputs of 5 and 8 give (7+10)/2 = 8.5,
                    // which becomes 8.
                    resultItem.quality = (int) (qualitySum / inputList.Count);
                }
            }

            // Refreshes element count and attributes from the new quality before properties and
            // effects act on the item.
            UpdateAfterQualityChange ();

            //投入竞技的属性赋值
            foreach (var input in inputList) {
                foreach (var property in input.properties) {
                    resultItem.AddProperty (property);
                }
            }

            //炼制后0效果生效
            foreach (var input in inputList) {
                foreach (var effectData in input.effectDatas) {
                    ItemEffectBase.EffectDict[effectData.type].AlchemyInputCallback (resultItem, input, effectData);
                }
            }

            //等级属性的生成
            foreach (var effectGrade in activeEffectGrade) {
                RunEffectGrade (effectGrade);
            }

            //炼制后2效果生效
            if (resultItem.properties.Count <= 4) {
                foreach (var property in resultItem.properties) {
                    property.MixCallback (resultItem);
                }
            }

            if (resultItem.effectDatas.Count + resultItem.skillDatas.Count <= 4) {
                foreach (var effect in resultItem.effectDatas) {
                    effect.MixCallback (resultItem);
                }
            }

            //处理品质修正
            if (QualityFixFun_01 != null) QualityFixFun_01(resultItem);
            if (QualityFixFun_02 != null) QualityFixFun_02(resultItem);

            UpdateAfterQualityChange ();

            //处理属性修正
            if (AttributeFixFun_01 != null) AttributeFixFun_01 (resultItem);
            if (AttributeFixFun_02 != null) AttributeFixFun_02 (resultItem);

            //处理修正
            if (NormalFixFun_01 != null) NormalFixFun_01 (resultItem);
            if (NormalFixFun_02 != null) NormalFixFun_02 (resultItem);

        }

        void UpdateAfterQualityChange () {
            resultItem.UpdateElementCount ();
            resultItem.UpdateAttr ();
        }

        /// <summary>
        /// Applies one grade by type. ResultChannge grades and any type not listed do nothing here.
        /// </summary>
        void RunEffectGrade (EffectGrade effectGrade) {
            if (effectGrade.gradeType == EffectGradeEnum.SkillData) {
                resultItem.AddSkillDataFromEffectGrade (effectGrade.skillData);
                return;
            }
            if (effectGrade.gradeType == EffectGradeEnum.EffectData) {
                resultItem.AddEffectData (effectGrade.effectData);
                ItemEffectBase.EffectDict[effectGrade.effectData.type].AlchemyMixCallback (resultItem, effectGrade.effectData);
                return;
            }
            if (effectGrade.gradeType == EffectGradeEnum.Quality) {
                // The value is copied out now and applied through QualityFixFun_02 after the
                // average. An average of 8 with a grade of 3 gives 11.
                var addQuality = effectGrade.dataParam;
                QualityFixFun_02 += (Item item) => {
                    item.quality += addQuality;
                };
                return;
            }
            if (effectGrade.gradeType == EffectGradeEnum.Element) {
                resultItem.element.Add (effectGrade.element);
                return;
            }
            if (effectGrade.gradeType == EffectGradeEnum.Tag) {
                resultItem.tags.Add (effectGrade.tag);
                return;
            }
            if (effectGrade.gradeType == EffectGradeEnum.PropertyLevelUp) {
                PropertyLevelUp (effectGrade.property);
                return;
            }
            if (effectGrade.gradeType == EffectGradeEnum.ResultCount) {
                // Adds to the config count: a count of 1 with a grade of 2 gives 3 copies.
                resultCount += effectGrade.dataParam;
                return;
            }
            if (effectGrade.gradeType == EffectGradeEnum.Attribute) {
                AttributeFixFun_02 += (Item item) => {
                    item.AddAttribute (effectGrade.attributes);
                };
                return;
            }
        }

        /// <summary>
        /// Each value maps to the delegate field of the same name.
        /// </summary>
        public enum FixCallbackType {
            QualityFixFun01,
            QualityFixFun02,
            AttributeFixFun01,
            AttributeFixFun02,
            NormalFixFun01,
            NormalFixFun02
        }

        /// <summary>
        /// Combines fun onto the chosen delegate; a value outside the enum is ignored.
        /// </summary>
        public void AddCallback (FixCallbackType callbackType, ItemFixFun fun) {
            if (callbackType == FixCallbackType.QualityFixFun01) {
                QualityFixFun_01 += fun;
                return;
            }
            if (callbackType == FixCallbackType.QualityFixFun02) {
                QualityFixFun_02 += fun;
                return;
            }
            if (callbackType == FixCallbackType.AttributeFixFun01) {
                AttributeFixFun_01 += fun;
                return;
            }
            if (callbackType == FixCallbackType.AttributeFixFun02) {
                AttributeFixFun_02 += fun;
                return;
            }
            if (callbackType == FixCallbackType.NormalFixFun01) {
                NormalFixFun_01 += fun;
                return;
            }
            if (callbackType == FixCallbackType.NormalFixFun02) {
                NormalFixFun_02 += fun;
                return;
            }
        }

        /// <summary>
        /// Levels up every property of the same type with the result of LevelUp. If none match, the
        /// property is added as a new one.
        /// </summary>
        void PropertyLevelUp (Item.Property addProperty) {
            bool check = false;
            for (int i = 0; i < resultItem.properties.Count; i++) {
                if (resultItem.properties[i].type == addProperty.type) {
                    check = true;
                    resultItem.properties[i] = resultItem.properties[i].LevelUp (addProperty.level);
                }
            }
            if (!check) {
                resultItem.AddProperty (addProperty);
            }
        }
        void ResetFixFun () {
            QualityFixFun_01 = null;
            QualityFixFun_02 = null;
            AttributeFixFun_01 = null;
            AttributeFixFun_02 = null;
            NormalFixFun_01 = null;
            NormalFixFun_02 = null;
        }
        ItemFixFun QualityFixFun_01;
        ItemFixFun QualityFixFun_02;
        ItemFixFun AttributeFixFun_01;
        ItemFixFun AttributeFixFun_02;
        ItemFixFun NormalFixFun_01;
        ItemFixFun NormalFixFun_02;

        #endregion

        #region 录入原料

        void InputAlchemyLoopItem (Item targetItem) {
            inputList.Add (targetItem);
            alchemyLoopView.AlchemyInputUpdate (targetItem);
            alchemyLoopView.TotalMaterialCountAdd ();
            UpdateResult ();
            alchemyLoopView.UpdateResult (resultItem, resultCount);
            ItemSystem.Instance.BagRemoveItem (targetItem);
            var loop = alchemyLoopView.GetAlchemyLoopDict () [selectLoopIndex];
            bagView.SortBagList (loop.inputLimit);

        }

        #endregion

        #region 基础材料选择

        /// <summary>
        /// Keyed by base slot index 0 to n-1, plus key -1 for the rework slot in improve mode; a
        /// null value marks an empty slot.
        /// </summary>
        Dictionary<int, Item> materialItemInputDict;
        Dictionary<int, LoopInputLimit> materialInputLimitDict;
        bool isBaseMaterialStage;
        int materialSelectIndex;

        /// <summary>
        /// With 3 base materials, improve mode makes keys -1, 0, 1, 2 and starts at -1, and make
        /// mode starts at 0. With no base materials the selected index is not changed.
        /// </summary>
        void ResetBaseMaterial () {
            materialItemInputDict.Clear ();
            materialInputLimitDict.Clear ();
            for (int i = 0; i < configLoopMap.baseMaterial.Length; i++) {
                LoopInputLimit materialInputLimit = configLoopMap.baseMaterial[i];
                materialItemInputDict[i] = null;
                materialInputLimitDict[i] = materialInputLimit;
            }
            //如果是改良的话
            if (isImprove) {
                materialItemInputDict[-1] = null;
                materialInputLimitDict[-1] = configLoopMap.improveLimit;
            }
            if (configLoopMap.baseMaterial.Length > 0) {
                if (isImprove) {
                    ChangeSelectMaterialIndex (-1);
                } else {
                    ChangeSelectMaterialIndex (0);
                }
            }
        }

        /// <summary>
        /// The index must be a key of materialInputLimitDict, or the lookup throws.
        /// </summary>
        void ChangeSelectMaterialIndex (int index) {
            materialSelectIndex = index;
            bagView.SortBagList (materialInputLimitDict[materialSelectIndex]);
            bagView.SetBtnSelectShow (true);
            DisplayBagView ();
            LoopInputLimit filter = materialInputLimitDict [index];
            if (index == -1) {
                textInput.text = "重铸品 " + filter.GetWord ();
            } else {
                textInput.text = "材料 " + filter.GetWord ();
            }

        }

        /// <summary>
        /// Replacing a slot sends the old item back to the bag and out of inputList. Only a first
        /// fill in make mode raises the loop view's total count.
        /// </summary>
        void InputBaseMaterial (Item targetItem) {
            if (materialItemInputDict[materialSelectIndex] != null) {
                ItemSystem.Instance.BagAddItems (materialItemInputDict[materialSelectIndex]);
                inputList.Remove (materialItemInputDict[materialSelectIndex]);
            } else if (!isImprove) {
                alchemyLoopView.TotalMaterialCountAdd ();
            }

            inputList.Add (targetItem);
            materialItemInputDict[materialSelectIndex] = targetItem;
            alchemyLoopView.UpdateMaterialInput (materialItemInputDict);
            ItemSystem.Instance.BagRemoveItem (targetItem);
            // Re-sorts with the limit of the slot just filled, before moving to the next one.
            LoopInputLimit materialInputLimit = configLoopMap.baseMaterial[materialSelectIndex];
            bagView.SortBagList (materialInputLimit);

            UpdateResult ();
            alchemyLoopView.UpdateResult (resultItem, resultCount);

            if (isImprove) {
                // Improve mode has the extra -1 key, so its last index is Count-2. With 3
                // materials, Count is 4 and the slot advances only from 0 and 1; make mode has
                // Count 3 and the same bound.
                if (materialSelectIndex < materialItemInputDict.Count - 2) {
                    ChangeSelectMaterialIndex (materialSelectIndex + 1);
                    alchemyLoopView.UpdateMaterialFrame (materialSelectIndex);
                }
            } else {
                if (materialSelectIndex < materialItemInputDict.Count - 1) {
                    ChangeSelectMaterialIndex (materialSelectIndex + 1);
                    alchemyLoopView.UpdateMaterialFrame (materialSelectIndex);
                }
            }

            // The next button is enabled only when every slot, the rework slot included, holds an
            // item.
            bool fullCheck = true;
            foreach (var key in materialItemInputDict.Keys) {
                if (materialItemInputDict[key] == null) {
                    fullCheck = false;
                }
            }
            alchemyLoopView.UpdateNextBtn (fullCheck);
        }

        /// <summary>
        /// Fills the rework slot. A replaced item goes back to the bag, and a first fill raises the
        /// total count. The item is stored under key -1 but kept out of inputList.
        /// </summary>
        void InputBaseItem (Item targetItem) {
            if (baseItem != null) {
                ItemSystem.Instance.BagAddItems (baseItem);
            } else {
                alchemyLoopView.TotalMaterialCountAdd ();
            }
            baseItem = targetItem;
            alchemyLoopView.SetAlchemyRecord (baseItem.alchemyRecord);
            materialItemInputDict[materialSelectIndex] = targetItem;
            alchemyLoopView.UpdateMaterialInput (materialItemInputDict);
            ItemSystem.Instance.BagRemoveItem (targetItem);

            LoopInputLimit materialInputLimit = alchemyLoopView.GetInputLimit (-1);
            bagView.SortBagList (materialInputLimit);
            UpdateResult ();
            alchemyLoopView.UpdateResult (resultItem, resultCount);
            // Moves the selection from the rework slot to base slot 0.
            ChangeSelectMaterialIndex (materialSelectIndex + 1);
            alchemyLoopView.UpdateMaterialFrame (materialSelectIndex);

            bool fullCheck = true;
            foreach (var key in materialItemInputDict.Keys) {
                if (materialItemInputDict[key] == null) {
                    fullCheck = false;
                }
            }
            alchemyLoopView.UpdateNextBtn (fullCheck);
        }
        #endregion

        #region View

        /// <summary>
        /// Panels are moved, not deactivated: the bag sits hidden at x 1200 and shown at x 540,
        /// with a 0.5 second tween.
        /// </summary>
        void HideBagView () {
            bagView.transform.DOLocalMove (new Vector3 (1200, 25f, 0f), 0.5f).SetEase (Ease.Flash);
        }

        void DisplayBagView () {
            bagView.transform.DOLocalMove (new Vector3 (540, 25f, 0f), 0.5f).SetEase (Ease.Flash);
        }

        void HideSelectLoopMap () {
            loopMapSelectView.transform.DOLocalMove (new Vector3 (10, -850f, 0f), 0.5f).SetEase (Ease.Flash);
        }

        void DisplaySelectLoopMap () {
            loopMapSelectView.OpenView ();
            loopMapSelectView.transform.DOLocalMove (new Vector3 (10, -240f, 0f), 0.5f).SetEase (Ease.Flash);
        }

        void DisplayAlchemyLoopView () {
            alchemyLoopView.transform.DOLocalMove (new Vector3 (0, 0, 0), 0.5f).SetEase (Ease.Flash);
        }

        void HideAlchemyLoopView () {
            // The grade background is switched off at once, before the slide away starts.
            alchemyLoopView.bgEffectGrade.gameObject.SetActive (false);
            alchemyLoopView.transform.DOLocalMove (new Vector3 (0, 1000f, 0f), 0.5f).SetEase (Ease.Flash);
        }

        /// <summary>
        /// rootMix is the overlay that btnDetailBG closes through HideItemMixView.
        /// </summary>
        void DisplayItemMixView () {
            rootMix.gameObject.SetActive (true);
        }

        void HideItemMixView () {
            rootMix.gameObject.SetActive (false);
        }

        void DisplayMixSelectView () {
            alchemyMixSelectView.gameObject.SetActive (true);
        }
        void HideMixSelectView () {
            alchemyMixSelectView.gameObject.SetActive (false);
        }

        void DisplayMixResult () {
            itemDetailView.gameObject.SetActive (true);
        }

        void HideMixResult () {
            itemDetailView.gameObject.SetActive (false);
        }

        #endregion
    }
}

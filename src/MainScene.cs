/*
 * Builds the whole main scene in code when Build is called. ViewManager is created and filled
 * first so that the systems made after it can be handed its views. BattleSystem is filled only
 * after its characterInfomationView is set, so Fill leaves that field alone. Layouts and battle
 * objects come last because they work on views that already exist. The static built list records
 * each game component made by Root, Fill and Add, and All<T> searches it, so a layout step sees
 * only views created earlier in the same Build.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alchemy
{
    /// <summary>
    /// The game's start: makes the main scene's root objects as the scene file would hold them.
    /// Every system and ViewManager get their views, each empty field of one of the game's own
    /// components gets a child of that class named after the field, references that several
    /// objects share point at one object, and the layouts whose children the code counts get
    /// them. What the code reads from the battle grid and the character models is built here too;
    /// the models sit under the inactive root "Resources", where the configs find them by path.
    /// Everything else is left to the engine's blank placeholders.
    /// </summary>
    public static class MainScene
    {
        /// <summary>
        /// Cleared at the start of each Build, so it holds only the current build's components.
        /// Entity and EntityInteractTool components are never added to it.
        /// </summary>
        static readonly List<MonoBehaviour> built = new List<MonoBehaviour>();

        public static void Build()
        {
            built.Clear();
            // The EventSystem lets the UI's buttons and drag boards receive pointer input.
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var viewManager = Root<ViewManager>();
            Fill(viewManager);
            Root<ECSBaseTool>();
            Root<ItemSystem>();
            // AddComponent on a new active object runs Awake at once, so AlchemySystem.Instance
            // and its loop maps are ready before any later step.
            Root<AlchemySystem>();
            Root<GameEventSystem>();
            Root<GameProgressSystem>();
            Root<RandomSys>();
            Root<AISystem>();
            Root<ActionStateSystem>();
            var explorationSystem = Root<ExplorationSystem>();
            explorationSystem.explorationMapView = viewManager.explorationMapView;
            explorationSystem.explorationView = viewManager.adventurerView;
            Root<TipSystem>().tipView = viewManager.tipView;
            Root<ConversationSystem>().conversationView = viewManager.conversationView;
            var battleSystem = Root<BattleSystem>();
            battleSystem.characterInfomationView = viewManager.characterInfomationView;
            Fill(battleSystem);
            BuildLayouts(viewManager);
            BuildBattleObjects(battleSystem);
        }

        /// <summary>
        /// Each system gets its own root object named after its class and is recorded in built.
        /// </summary>
        static T Root<T>() where T : MonoBehaviour
        {
            var component = new GameObject(typeof(T).Name).AddComponent<T>();
            built.Add(component);
            return component;
        }

        /// <summary>Gives every empty field of one of the game's own components a child of that
        /// class named after the field, all the way down.</summary>
        static void Fill(MonoBehaviour owner)
        {
            // GetFields() returns only public fields, so private fields are never filled.
            foreach (var field in owner.GetType().GetFields())
            {
                var type = field.FieldType;
                // Engine types such as Button or Text come from other assemblies and are skipped
                // here; Field creates them when Nest names them.
                if (!typeof(MonoBehaviour).IsAssignableFrom(type) || type.Assembly != typeof(MainScene).Assembly || field.IsStatic) continue;
                // The cast to UnityEngine.Object makes this null check use Unity's equality. A
                // field that already holds an object is left as it is.
                if ((Object)field.GetValue(owner) != null) continue;
                var component = (MonoBehaviour)Node(owner.transform, field.Name).gameObject.AddComponent(type);
                built.Add(component);
                field.SetValue(owner, component);
                // Recursing fills the new component's own fields too; for example,
                // ViewManager.alchemyView gets its loopMapSelectView, which in turn gets its
                // developerItemView.
                Fill(component);
            }
        }

        static RectTransform Node(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return (RectTransform)go.transform;
        }

        /// <summary>A child with count children named by their index.</summary>
        static RectTransform Cells(Component owner, string name, int count)
        {
            // Children are named "0", "1" and so on, so Cells(view, "rootTags", 6) gives rootTags
            // with children "0" to "5".
            var root = Node(owner.transform, name);
            for (int i = 0; i < count; i++) Node(root, i.ToString());
            return root;
        }

        static IEnumerable<T> All<T>() where T : MonoBehaviour
        {
            // The snapshot lets callers add to built while they loop, as BuildLayouts does when it
            // adds UIDragBoard components inside a loop over All<T>. Changing a List during
            // foreach would throw.
            foreach (var component in built.ToArray())
                if (component is T view) yield return view;
        }

        static void BuildLayouts(ViewManager viewManager)
        {
            viewManager.beginView.rootFileSelect = Cells(viewManager.beginView, "rootFileSelect", 5);
            foreach (var view in All<TeamMemberInfoView>())
                view.rootAttrs = Cells(view, "rootAttrs", 10);
            // These loops reach every instance Fill made of a view type; for example,
            // ItemDetailView is nested under both AlchemyView and AdventurerView.
            foreach (var view in All<ItemDetailView>())
            {
                view.rootProperty = Cells(view, "rootProperty", 4);
                view.rootTags = Cells(view, "rootTags", 6);
                view.rootResultAttr = Cells(view, "rootResultAttr", 10);
            }
            foreach (var view in All<AlchemyLoopResultView>())
            {
                view.rootResultProperty = Cells(view, "rootResultProperty", 4);
                view.rootResultTag = Cells(view, "rootResultTag", 6);
                view.rootResultAttr = Cells(view, "rootResultAttr", 10);
            }
            foreach (var view in All<AdventurerFormationView>())
            {
                view.rootGrid = Cells(view, "rootGrid", 15);
                // Every grid cell gets its UIDragBoard through Add, so the board is also recorded
                // in built.
                foreach (Transform cell in view.rootGrid) Add<UIDragBoard>(cell);
            }
            foreach (var view in All<AutoSkillSettingView>())
            {
                view.tempSkill = DragCell(view, "tempSkill");
                view.tempAutoSkill = DragCell(view, "tempAutoSkill");
            }
            foreach (var view in All<BattleSceneView>())
            {
                view.rootSkills = Cells(view, "rootSkills", 6);
                foreach (Transform cell in view.rootSkills) Add<UIDragBoard>(Node(cell, "btn"));
            }
            foreach (var view in All<UIFloatingWordBoard>())
                view.tempFloatingWord = Cells(view, "tempFloatingWord", 5);
            var explorationMapView = viewManager.explorationMapView;
            explorationMapView.rootMembers = Cells(explorationMapView, "rootMembers", 3);
            foreach (Transform member in explorationMapView.rootMembers) Add<UIMultiSlider>(Node(member, "bloodLine"));
            explorationMapView.rootTipBtn = Cells(explorationMapView, "rootTipBtn", 3);
            var loopMapSelectView = viewManager.alchemyView.loopMapSelectView;
            loopMapSelectView.rootTab = Cells(loopMapSelectView, "rootTab", 4);
            loopMapSelectView.developerItemView.gameObject.SetActive(false);

            // Nest moves whole subtrees, so a node keeps whatever was nested in it before it
            // moves. For example, rootEquipMenu first gets its two buttons and is then placed
            // under rootMenu along with them.
            var adventurerView = viewManager.adventurerView;
            adventurerView.adventurerFormationView.gameObject.SetActive(false);
            Nest(adventurerView, "rootBag", "bagView", "btnBagBG");
            Nest(adventurerView, "rootDetail", "teamMemberInfoView", "btnDetailBG");
            Nest(adventurerView, "rootEquipMenu", "btnEquipChange", "btnEquipDetail");
            Nest(adventurerView, "rootMenu", "rootEquipMenu", "btnMenuBG");
            Nest(adventurerView, "rootEquipDetail", "itemDetailView", "btnEquipDetailBG");
            Nest(explorationMapView, "rootBag", "bagView", "btnBagBG", "btnConfirm");
            Nest(explorationMapView, "rootTipText", "textTipTitle", "textTipContent");
            Nest(explorationMapView, "tipView", "rootTipText", "rootTipBtn");
            Nest(explorationMapView, "rootTip", "tipView", "textTipCountDown");
            Nest(viewManager.alchemyView, "rootMix", "itemDetailView", "alchemyMixSelectView", "btnDetailBG");
            Nest(viewManager.alchemyView, "rootInputLimit", "textInput");
            Nest(viewManager.alchemyView.alchemyMixSelectView, "part01", "textEffectTitle", "rootSkillAndEffect");
            Nest(viewManager.alchemyView.alchemyMixSelectView, "part02", "textPropertyTitle", "rootProperty");
            var alchemyLoopView = viewManager.alchemyView.alchemyLoopView;
            Nest(alchemyLoopView, "baseMaterialView", "textBaseMaterialTip", "tempMaterial", "rootMaterial", "btnNext", "baseItem");
            Nest(alchemyLoopView, "rootEffectGrade", "tempEffectGrade");
            // rootEffectGrade is given tempEffectGrade first and is then moved under
            // bgEffectGrade, giving bgEffectGrade > rootEffectGrade > tempEffectGrade.
            Nest(alchemyLoopView, "bgEffectGrade", "rootEffectGrade");
            Nest(alchemyLoopView, "rootLine", "tempLine");
            Nest(alchemyLoopView, "rootLoop", "rootLine", "tempLoop");
            Nest(viewManager.tipView, "rootTipA", "textTipA");
            foreach (var view in All<AutoSkillSettingView>())
                Nest(view, "rootSelect", "scrollAutoSkillSelect", "rootPrioritySelecting", "btnSelectBG");
            foreach (var view in All<HelpView>())
                Nest(view, "rootMain", "rootTexture", "dragBoard", "btnClose");
            foreach (var view in All<TeamMemberInfoView>())
                Nest(view, "rootSkillInfo", "textSkillTitle", "textSkillDes");
            foreach (var view in All<BattleSceneView>())
            {
                Nest(view, "rootSkillFrame", "rootSkills", "btnLastSkillPage", "btnNextSkillPage");
                Nest(view, "rootActingText", "textActing");
            }
        }

        /// <summary>Puts what an owner's fields hold under the object of another of its fields, as
        /// the scene nests a panel and what it shows and hides with it. An empty engine-type field
        /// gets its object here, named after the field.</summary>
        static void Nest(MonoBehaviour owner, string parent, params string[] children)
        {
            // parent and each child must exactly name public fields of owner. Game components that
            // Fill already made are moved here, not duplicated.
            var parentNode = Field(owner, parent).transform;
            foreach (var child in children) Field(owner, child).transform.SetParent(parentNode, false);
        }

        static Component Field(MonoBehaviour owner, string name)
        {
            var field = owner.GetType().GetField(name);
            if ((Object)field.GetValue(owner) == null)
            {
                var node = Node(owner.transform, name);
                // A field typed as Transform or a subclass gets the new node itself; a field of
                // any other type gets a component of that type added to the node.
                field.SetValue(owner, typeof(Transform).IsAssignableFrom(field.FieldType) ? node : node.gameObject.AddComponent(field.FieldType));
            }
            return (Component)field.GetValue(owner);
        }

        static RectTransform DragCell(Component owner, string name)
        {
            // The cell carries its UIDragBoard on a child named "btn", the same shape as the
            // BattleSceneView skill cells.
            var cell = Node(owner.transform, name);
            Add<UIDragBoard>(Node(cell, "btn"));
            return cell;
        }

        static T Add<T>(Transform node) where T : MonoBehaviour
        {
            var component = node.gameObject.AddComponent<T>();
            built.Add(component);
            return component;
        }

        /// <summary>The grid tile the battle copies, and the character and monster models.</summary>
        static void BuildBattleObjects(BattleSystem battleSystem)
        {
            // The chain battleScene > rootGrid > tempGrid puts the tile under rootGrid. tempGrid
            // is an entity with a floor grid component.
            battleSystem.battleScene = Node(battleSystem.transform, "battleScene");
            battleSystem.rootGrid = Node(battleSystem.battleScene, "rootGrid");
            battleSystem.tempGrid = Entity(Node(battleSystem.rootGrid, "tempGrid"), ComponentEnum.FloorGridComponent);
            var resources = new GameObject("Resources");
            // The root is inactive from the start, so components added to the models below it do
            // not run Awake or Update.
            resources.SetActive(false);
            var prefab = Node(resources.transform, "Prefab");
            Entity(Node(prefab, "CharacterModel"), ComponentEnum.CharacterComponent, ComponentEnum.ActionStateComponent);
            Entity(Node(prefab, "MonsterModel"), ComponentEnum.CharacterComponent, ComponentEnum.ActionStateComponent, ComponentEnum.AIComponent);
        }

        static Transform Entity(Transform node, params ComponentEnum[] components)
        {
            // Entity and EntityInteractTool are added without going into built, so All<T> never
            // returns them. The node is returned so the caller can assign it directly, as is done
            // for tempGrid.
            var entity = node.gameObject.AddComponent<Entity>();
            foreach (var component in components) entity.AddComponent(component);
            node.gameObject.AddComponent<EntityInteractTool>();
            return node;
        }
    }
}

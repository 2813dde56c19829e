/*
 * Builds a whole interaction scene in code and drives it. The constructor creates the project and
 * scene containers and their managers, sets up the interaction assets through reflection, installs
 * the player and the prompt panel, and then initializes the project. Asset and Fill stand in for
 * asset loading by writing serialized fields by name. Definition, AddObject and AddInteractable
 * let a caller add interactables after construction. Look turns the main camera, and Frames
 * advances time by ticking the project, which ticks the scene and object containers beneath it, so
 * a caller sets the view first and then runs frames for the module to react.
 */
using System;
using System.Reflection;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.Core.Statistics.Logic;
using ElleLia.Core.Time.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Notification.Logic;
using ElleLia.VF.Visualization.Data;
using ElleLia.VF.Visualization.Logic;
using Stubs.Interactables;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using Zenject;

namespace Example
{
    /// <summary>
    /// The host's part of a scene, as the engine would do it: containers and their services, the
    /// interaction assets, the camera, the player, the prompt panel and the tutorial notes.
    /// Interactables and walls are added afterwards.
    /// </summary>
    public class DemoScene
    {
        /// <summary>
        /// Walls go on layer 0, while AddObject puts objects on the interaction layer unless told
        /// otherwise; the Wall in Program uses this to stand in the aim's way with no interactable
        /// of its own.
        /// </summary>
        public const int WALL_LAYER = 0;

        public readonly ProjectContainer Project = new ProjectContainer();
        public readonly SceneContainer Scene;
        public readonly TimeProjectManager Time;
        public readonly InputSceneManager Input;
        public readonly CameraSceneManager Camera;
        public readonly InteractionSceneConfigSO Config;
        public readonly IInteractionSceneManager InteractionScene;
        public readonly IObjectContainer Player;
        public readonly IInteractionPlayerManager Interaction;
        public readonly IFocusModePlayerManager Focus;
        public readonly ExhaustibleStatistic Stamina = new ExhaustibleStatistic(196610, 100);
        public readonly MovementPlayerManager Movement;
        public readonly AnimatorObjectManager Animator;
        public readonly UiElement Panel;
        public readonly PanelController Prompt;
        public readonly InteractionTutorialNoteSO InteractionNote;
        public readonly InspectorModeTutorialNoteSO FocusNote;

        public DemoScene()
        {
            // Colliders are held in a static list, so it is emptied first; otherwise objects from
            // an earlier DemoScene would still be in it.
            Physics.Colliders.Clear();
            // Texts are looked up by key: Definition picks use or hold for each input, and Program
            // asks for stuck and blocked.
            LocalizedString.StringTable["use"] = "Use";
            LocalizedString.StringTable["hold"] = "Hold to use";
            LocalizedString.StringTable["stuck"] = "It is stuck";
            LocalizedString.StringTable["blocked"] = "Something blocks it";

            // Time and coroutines register with the project before the scene exists; as the scene
            // container is a child of the project, each tick runs these project elements ahead of
            // the scene's and the objects'.
            Time = new TimeProjectManager(Project);
            new CoroutinesProjectManager(Project);
            Scene = new SceneContainer(Project);
            Input = new InputSceneManager(Scene);
            Camera = new CameraSceneManager(Scene);
            new NotificationSceneManager(Scene);
            new DetectionSceneManager(Scene);

            // Each layer mask sets one bit per layer by shifting 1 by the layer ID, as a Unity
            // LayerMask expects. The reach animation lasts 0.6 s with its event at 0.3 s; with the
            // 0.1 s frames of Frames, the event time is reached after three frames and the whole
            // animation after six, which is what Program waits for.
            Config = Asset<InteractionSceneConfigSO>("Interaction_Scene_Config",
                "_interactionLayers", (LayerMask)(1 << InteractionSceneConfigSO.INTERACTION_LAYER_ID | 1 << InteractionSceneConfigSO.INTERACTION_SMALL_LAYER_ID),
                "_interactionIgnoreLayers", (LayerMask)(1 << InteractionSceneConfigSO.IGNORE_RAYCAST_LAYER_ID | 1 << InteractionSceneConfigSO.INTERACTION_INACTIVE_LAYER_ID),
                "_focusModeVignetteParams", new VignetteParams { Intensity = 0.4f },
                "_focusModeColorAdjustmentsParams", new ColorAdjustmentsParams { Saturation = -40 },
                "_interactionAnimDefinition", Asset<AnimationActionSO>("Interact_Reach", "_duration", 0.6f, "_eventTime", 0.3f));
            // No Zenject context runs here, so the installer gets a hand-made container with the
            // scene bound as ISceneContainer, and its bindings are installed directly.
            DiContainer diContainer = new DiContainer();
            diContainer.BindInstance<ISceneContainer>(Scene);
            InteractionSceneInstallerSO sceneInstaller = Asset<InteractionSceneInstallerSO>("Interaction_Scene_Installer", "_config", Config);
            sceneInstaller.Container = diContainer;
            sceneInstaller.InstallBindings();
            // This is read only after InstallBindings, which is what registers the scene manager
            // with Scene.
            InteractionScene = Scene.GetElement<IInteractionSceneManager>();

            // Look turns this camera, so it exists before any Look or frame.
            UnityEngine.Camera.main = new GameObject("Main Camera").AddComponent<UnityEngine.Camera>();

            GameObject player = new GameObject("Player");
            // The container installers are added first because ObjectInstaller.Install runs only
            // those already on the object. The player gets the interaction installer, with a
            // config that has no fields set, and the focus mode installer.
            Fill(player.AddComponent<InteractionPlayerInstaller>(), "_config", Asset<InteractionObjectConfigSO>("Player_Interaction_Config"));
            player.AddComponent<FocusModePlayerInstaller>();
            ObjectInstaller playerInstaller = player.AddComponent<ObjectInstaller>();
            playerInstaller.Install(Scene);
            Player = playerInstaller.ObjectContainer;
            // These managers register themselves with the player container as they are built,
            // after the installers have run; the interaction and focus managers come from the
            // installers and are read back by type.
            new StatisticsObjectManager(Player, Stamina);
            Animator = new AnimatorObjectManager(Player, player.AddComponent<UnityEngine.Animator>());
            Movement = new MovementPlayerManager(Player);
            Interaction = Player.GetElement<IInteractionPlayerManager>();
            Focus = Player.GetElement<IFocusModePlayerManager>();

            // There are nine children, Interaction 0 to 8, and their order is the panel index that
            // a subcontroller names: child 0 holds the prompt text and child 8 both texts for an
            // unavailable interactable.
            Panel = UiObject("Interaction Panel", null);
            for (int i = 0; i < 9; i++)
            {
                UiObject($"Interaction {i}", Panel.Transform);
            }

            UiObject("Prompt Text", Panel.Transform.GetChild(0)).gameObject.AddComponent<TextMeshProUGUI>();
            UiObject("Not Available Text", Panel.Transform.GetChild(8)).gameObject.AddComponent<TextMeshProUGUI>().SetText("Not available");
            UiObject("Custom Not Available Text", Panel.Transform.GetChild(8)).gameObject.AddComponent<TextMeshProUGUI>();

            // Initialize runs once everything so far is installed: first the project's elements,
            // then the scene's, then the objects'. Interactables added later by AddInteractable
            // come after this call.
            Project.Initialize();

            PanelControllerBaseData baseData = new PanelControllerBaseData { Panel = Panel, SceneContainer = Scene, PlayerContainer = Player };
            // The scheme builds the controller from the panel and the scene and player containers;
            // it is started and given ShowHidePanel(false, true) before any frame runs.
            Prompt = Asset<InteractionUIControllerSchemeSO>("Interaction_UI_Scheme").CreatePanelController(ref baseData);
            Prompt.OnStart();
            Prompt.ShowHidePanel(false, true);

            // The focus note's format holds a {0} placeholder, which Program sees filled by
            // GetDisplayText; the interaction note's text has none.
            InteractionNote = Asset<InteractionTutorialNoteSO>("Interaction_Tutorial_Note", "_format", "Look at something and press E");
            FocusNote = Asset<InspectorModeTutorialNoteSO>("Inspector_Mode_Tutorial_Note", "_format", "Press {0} to enter focus mode");
            InteractionNote.Activate(Player);
            FocusNote.Activate(Player);
        }

        /// <summary>
        /// Creates an asset and fills its serialized fields, given as name and value pairs.
        /// </summary>
        public static T Asset<T>(string p_name, params object[] p_fields) where T : ScriptableObject, new()
        {
            T asset = ScriptableObject.CreateInstance<T>();
            // Definitions report this name as ElementName, since DatabaseElementSO returns name by
            // default.
            asset.name = p_name;
            return Fill(asset, p_fields);
        }

        /// <summary>
        /// Sets serialized fields by name, as the engine's asset loading does, properties'
        /// backing fields included; like the engine, it leaves readonly fields at their defaults.
        /// </summary>
        public static T Fill<T>(T p_target, params object[] p_fields)
        {
            // Private and inherited fields are both searched. The flags cover non-public instance
            // fields, and the loop below walks base types, because GetField on a type does not
            // return private fields declared on its bases.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // p_fields alternates a field name and its value, so the index moves two at a time;
            // for example ("_duration", 0.6f, "_eventTime", 0.3f) sets two fields.
            for (int i = 0; i < p_fields.Length; i += 2)
            {
                FieldInfo field = null;
                // On each type the walk tries the plain name, then the auto-property's backing
                // field, and it stops only when a field is found, so each name must exist on the
                // target's type or one of its bases.
                for (Type type = p_target.GetType(); field == null; type = type.BaseType)
                {
                    field = type.GetField((string)p_fields[i], flags) ?? type.GetField($"<{p_fields[i]}>k__BackingField", flags);
                }

                // Readonly fields are skipped without a message, so a value given for one has no
                // effect.
                if (!field.IsInitOnly) field.SetValue(p_target, p_fields[i + 1]);
            }

            return p_target;
        }

        /// <summary>
        /// A definition of the stand-in interactables, with one text a listed input.
        /// </summary>
        public static InteractionDefinitionSO Definition(string p_name, params InteractionInput[] p_inputs)
        {
            // Each input gets one text: a name starting with Hold gets the hold key, and any other
            // gets the use key, so Normal and HoldAlternative give Use and Hold to use. No inputs
            // gives empty arrays. The unavailability text starts empty, and a caller can override
            // it with Fill.
            InteractionDefinitionSO definition = Asset<InteractionDefinitionSO>(p_name,
                "Inputs", p_inputs,
                "_interactionLocalizedTexts", Array.ConvertAll(p_inputs, input => new LocalizedString(input.ToString().StartsWith("Hold") ? "hold" : "use")),
                "UnavailabilityLocalizedText", new LocalizedString());
            // ElementID is set through the property after filling, and it is the same for every
            // definition made here.
            definition.ElementID = new UintID(InteractableSubcontroller.DEFINITION_ID);
            return definition;
        }

        /// <summary>
        /// An object with a collider, on the given layer.
        /// </summary>
        public GameObject AddObject(string p_name, Vector3 p_position, int p_layer = InteractionSceneConfigSO.INTERACTION_LAYER_ID, float p_radius = 0.3f)
        {
            // Raycasts hit the sphere collider, whose radius is 0.3 units unless another is given.
            GameObject gameObject = new GameObject(p_name) { layer = p_layer };
            gameObject.transform.position = p_position;
            gameObject.AddComponent<SphereCollider>().radius = p_radius;
            return gameObject;
        }

        /// <summary>
        /// Makes the object interactable with one manager a definition.
        /// </summary>
        public InteractableObjectManager[] AddInteractable(GameObject p_gameObject, bool p_isDelayed, params InteractionDefinitionSO[] p_definitions)
        {
            // Each definition gets one InteractableInstaller, and all of them share the delay
            // flag; they are added before the ObjectInstaller runs them. The managers come back as
            // an array, so with one definition the caller takes [0].
            foreach (InteractionDefinitionSO definition in p_definitions)
            {
                Fill(p_gameObject.AddComponent<InteractableInstaller>(), "_definition", definition, "_isDelayed", p_isDelayed);
            }

            ObjectInstaller installer = p_gameObject.AddComponent<ObjectInstaller>();
            installer.Install(Scene);
            return installer.ObjectContainer.GetElements<InteractableObjectManager>();
        }

        public void Look(Vector3 p_direction)
        {
            // Only the camera's direction changes; Program runs a frame after each Look before it
            // reads the selection.
            UnityEngine.Camera.main.transform.forward = p_direction;
        }

        /// <summary>
        /// Runs frames of a tenth of a second.
        /// </summary>
        public void Frames(int p_count = 1)
        {
            // Each frame sets deltaTime to 0.1 s before ticking, so six frames cover 0.6 s, the
            // length of the reach animation, and eleven cover 1.1 s.
            for (int i = 0; i < p_count; i++)
            {
                UnityEngine.Time.deltaTime = 0.1f;
                Project.Tick();
            }
        }

        private static UiElement UiObject(string p_name, Transform p_parent)
        {
            // A null parent leaves the element at the root, as for the panel itself.
            UiElement element = new GameObject(p_name).AddComponent<UiElement>();
            element.Transform.parent = p_parent;
            return element;
        }
    }
}

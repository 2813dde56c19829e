/*
 * Exercises each feature of the interaction module end to end against a DemoScene: looking
 * selects, inputs start and finish uses, blockers print notifications, focus mode drains stamina,
 * the prompt panel updates, tutorial notes close and ghost materials are looked up. Most tests
 * build their scene through SceneWithLever, which leaves one interactable already selected. They
 * then drive the scene by setting a look direction, performing input controllers and stepping
 * frames. Printed captures console output so assertions can check what a call logs. The helpers
 * are internal so RuleTests can reuse them through a static using.
 */
using System;
using System.IO;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Interaction.Data;
using Example;
using Stubs.Interactables;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using Xunit;

// The engine's stand-in keeps one world (camera, physics, frame time), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One test for each part of the module, through the demo scene that the start builds.
    /// </summary>
    public class FeatureTests
    {
        /// <summary>
        /// Shared look directions. Ahead points at objects placed on the positive z axis, such as
        /// the lever at z 1.5. The feature tests place nothing above the player, so looking Up is
        /// how they look away from everything.
        /// </summary>
        internal static readonly Vector3 Ahead = new Vector3(0, 0, 1);
        internal static readonly Vector3 Up = new Vector3(0, 1, 0);

        /// <summary>
        /// A scene with a lever straight ahead, looked at for a frame.
        /// </summary>
        internal static DemoScene SceneWithLever(out InteractableObjectManager p_lever, InteractionDefinitionSO p_definition = null)
        {
            DemoScene scene = new DemoScene();
            // AddInteractable returns one manager per definition passed, so element 0 is the
            // lever's only manager. The false flag is the one RuleTests sets to true for the crate
            // whose use starts late. Without p_definition, a lever definition listing only Normal
            // is used.
            p_lever = scene.AddInteractable(scene.AddObject("Lever", new Vector3(0, 0, 1.5f)), false, p_definition ?? DemoScene.Definition("Lever_Definition", InteractionInput.Normal))[0];
            // Looking ahead and stepping one frame lets selection run, so every caller starts with
            // the lever already selected.
            scene.Look(Ahead);
            scene.Frames();
            return scene;
        }

        /// <summary>
        /// Swaps Console.Out for a fresh StringWriter while p_action runs and returns all it wrote.
        /// The finally block puts the previous writer back even if p_action throws, for example
        /// from a failing Assert inside it, so later tests still print to the real console.
        /// </summary>
        internal static string Printed(Action p_action)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                p_action();
            }
            finally
            {
                Console.SetOut(console);
            }

            return writer.ToString();
        }

        [Fact]
        public void SceneServiceMapsInputsToControllersAndKeys()
        {
            DemoScene scene = new DemoScene();

            // The service shares the scene's own config object and maps each InteractionInput to a
            // controller of the gameplay layout and to a binding string. For NONE it returns null
            // and prints a message naming NONE.
            Assert.Same(scene.Config, scene.InteractionScene.Config);
            Assert.Same(scene.Input.GameplayInputLayout.InteractionAlternative, scene.InteractionScene.GetInputController(InteractionInput.Alternative));
            Assert.Equal("E", scene.InteractionScene.GetInputBindingString(InteractionInput.HoldNormal));
            Assert.Contains("NONE", Printed(() => Assert.Null(scene.InteractionScene.GetInputBindingString(InteractionInput.NONE))));
        }

        [Fact]
        public void LookingAtAnInteractableSelectsItAndLookingAwayUnselects()
        {
            DemoScene scene = SceneWithLever(out InteractableObjectManager lever);
            // Counts unselect events to show that looking away fires OnUnselectInteractable
            // exactly once.
            int unselected = 0;
            scene.Interaction.OnUnselectInteractable += () => unselected++;

            Assert.Same(lever, scene.Interaction.SelectedInteractable);
            scene.Look(Up);
            scene.Frames();
            Assert.Null(scene.Interaction.SelectedInteractable);
            Assert.Equal(1, unselected);
        }

        [Fact]
        public void AListedInputStartsAndFinishesTheUse()
        {
            // The definition lists Normal then Alternative. Performing Alternative starts the use,
            // and CommandIndex is 1, the position of Alternative in that list.
            DemoScene scene = SceneWithLever(out InteractableObjectManager lever, DemoScene.Definition("Lever_Definition", InteractionInput.Normal, InteractionInput.Alternative));
            int started = 0, finished = 0;
            scene.Interaction.OnStartInteraction += (_, _) => started++;
            scene.Interaction.OnFinishInteraction += (_, _) => finished++;

            scene.Input.GameplayInputLayout.InteractionAlternative.Perform();
            Assert.Equal((1, 0, 1), (started, finished, scene.Interaction.CommandIndex));
            // Six frames are enough for the use to finish and for the lever to count one use.
            scene.Frames(6);
            Assert.Equal((1, 1, 1), (started, finished, lever.UseCount));
            ((ObjectContainer)scene.Player).Dispose();
            // Once the player container is disposed, performing hold no longer puts the
            // interaction into holding.
            scene.Input.GameplayInputLayout.HoldInteraction.Perform();
            Assert.False(scene.Interaction.IsHolding);
        }

        [Fact]
        public void WithNothingSelectedTheAnimationPlaysAndItsEventStartsTheUse()
        {
            DemoScene scene = SceneWithLever(out InteractableObjectManager lever);
            // Looking away first means Interaction is performed with nothing selected, which
            // starts the animation instead of a use.
            scene.Look(Up);
            scene.Frames();

            scene.Input.GameplayInputLayout.Interaction.Perform();
            Assert.True(scene.Interaction.IsInAnimation);
            // Turning back while the animation plays lets its event find the lever within three
            // frames, so the use starts with FromAnimationEvent set.
            scene.Look(Ahead);
            scene.Frames(3);
            Assert.True(scene.Interaction.FromAnimationEvent);
            Assert.NotNull(scene.Interaction.CurrentInteraction);

            // After the first use ends, a second animation started with nothing selected is cut
            // short by a jump, which leaves the animator with no state.
            scene.Frames(6);
            scene.Look(Up);
            scene.Frames();
            scene.Input.GameplayInputLayout.Interaction.Perform();
            scene.Movement.Jump();
            Assert.False(scene.Interaction.IsInAnimation);
            Assert.Null(scene.Animator.Animator.State);
        }

        [Fact]
        public void ABlockedUsePrintsItsNotificationUntilUnlocked()
        {
            DemoScene scene = SceneWithLever(out InteractableObjectManager lever);
            // Any object can serve as a blocker, but UnlockInteractions must be given the same
            // reference. StringTable supplies the text that the blocked key resolves to.
            object puzzle = new object();
            LocalizedString.StringTable["blocked"] = "Something blocks it";
            scene.Interaction.BlockInteractions(new[] { lever.InteractionDefinition }, new InteractionBlockerData { Blocker = puzzle, Notification = new LocalizedString("blocked") });

            // While blocked, Perform prints the notification with a [Notification] prefix and
            // starts nothing.
            Assert.Contains("[Notification] Something blocks it", Printed(scene.Input.GameplayInputLayout.Interaction.Perform));
            Assert.Null(scene.Interaction.CurrentInteraction);
            scene.Interaction.UnlockInteractions(new[] { lever.InteractionDefinition }, puzzle);
            scene.Input.GameplayInputLayout.Interaction.Perform();
            Assert.NotNull(scene.Interaction.CurrentInteraction);
        }

        [Fact]
        public void FocusModeTurnsOnDrainsStaminaAndTurnsOff()
        {
            DemoScene scene = new DemoScene();
            // Nullable, so the assertions can tell an event raised with true or false apart from
            // no event at all.
            bool? focus = null;
            scene.Focus.OnFocusModeChanged += p_on => focus = p_on;

            scene.Input.GameplayInputLayout.ToggleFocusMode.Perform();
            Assert.True(focus);
            Assert.True(scene.Camera.IsFocusEffectOn);
            // The expected value pins the drain over eleven frames, checked to three decimal
            // places.
            scene.Frames(11);
            Assert.Equal(97.8f, scene.Stamina.Value, 3);
            scene.Focus.DisableFocus();
            Assert.False(focus);
            Assert.False(scene.Camera.IsFocusEffectOn);
        }

        [Fact]
        public void ThePromptShowsTheSelectedDefinitionsPanel()
        {
            DemoScene scene = SceneWithLever(out InteractableObjectManager lever);
            TextMeshProUGUI prompt = scene.Panel.GetReference<TextMeshProUGUI>("Prompt Text");

            Assert.True(scene.Panel.gameObject.activeSelf);
            // With an available definition selected, panel child 0 is active and child 8 inactive.
            // The unavailable case in RuleTests reverses both.
            Assert.Equal(new[] { true, false }, new[] { 0, 8 }.Select(i => scene.Panel.Transform.GetChild(i).gameObject.activeSelf));
            Assert.Equal("[E] Lever", prompt.text);
            // The prompt text stays the same while the lever is used and after the use ends.
            scene.Input.GameplayInputLayout.Interaction.Perform();
            scene.Frames(6);
            Assert.Equal("[E] Lever", prompt.text);
            scene.Look(Up);
            scene.Frames();
            // Looking away hides the panel and clears the prompt to an empty string.
            Assert.False(scene.Panel.gameObject.activeSelf);
            Assert.Equal("", prompt.text);
        }

        [Fact]
        public void TutorialNotesCloseOnFirstUseAndOnFocusMode()
        {
            DemoScene scene = SceneWithLever(out _);

            Assert.Equal("Press F to enter focus mode", scene.FocusNote.GetDisplayText());
            // Using the lever closes only the interaction note. The focus note stays open until
            // focus mode is toggled.
            scene.Input.GameplayInputLayout.Interaction.Perform();
            Assert.Equal((false, true), (scene.InteractionNote.IsActive, scene.FocusNote.IsActive));
            scene.Input.GameplayInputLayout.ToggleFocusMode.Perform();
            Assert.False(scene.FocusNote.IsActive);
        }

        [Fact]
        public void ADefinitionGivesItsPrimaryInputTextsAndName()
        {
            LocalizedString.StringTable["use"] = "Use";
            InteractionDefinitionSO definition = DemoScene.Definition("Old_Lever_Scheme_Definition", InteractionInput.Alternative, InteractionInput.Normal);

            // The first listed input, Alternative, becomes the primary Input. ElementName is
            // pinned exactly, two trailing spaces included.
            Assert.Equal(InteractionInput.Alternative, definition.Input);
            Assert.Equal("Use", definition.GetInteractionText(1));
            Assert.Equal("Old Lever  ", definition.ElementName);
        }

        [Fact]
        public void GhostMaterialsFollowTheRendererSlots()
        {
            Material wood = new Material { name = "Wood" }, woodGhost = new Material { name = "Wood_Ghost" };
            Material glass = new Material { name = "Glass" }, glassGhost = new Material { name = "Glass_Ghost" };
            GhostMaterialsDatabaseSO ghosts = DemoScene.Asset<GhostMaterialsDatabaseSO>("Ghosts");
            ghosts.Elements = new[] { new GhostMaterial { DefaultMat = wood, GhostMat = woodGhost }, new GhostMaterial { DefaultMat = glass, GhostMat = glassGhost } };
            Renderer renderer = new GameObject("Shelf").AddComponent<Renderer>();
            renderer.sharedMaterials = new[] { glass, wood };

            // Ghosts come back in the renderer's slot order, glass then wood, not in the
            // database's element order. Default materials follow the same slots.
            Assert.Equal(new[] { glassGhost, woodGhost }, ghosts.GetGhostMaterials(renderer));
            Assert.Equal(new[] { glass, wood }, ghosts.GetDefaultMaterials(renderer));
        }
    }
}

/*
 * Checks the edge cases behind FeatureTests: which hit gets selected, each condition that stops a
 * use from starting, held and repeating uses, uses that start late, reset-movement uses, stacked
 * blockers, stamina limits on focus mode, unavailable-text panels, definition text lookups and the
 * order of ghost-material matching. It reuses SceneWithLever, Ahead, Up and Printed from
 * FeatureTests through a static using, and builds extra definitions with its own Definition
 * helper. Each test sets a look direction, steps frames, performs or cancels input controllers,
 * then asserts on the interaction service, the input layouts or counters hooked to its events.
 */
using System.Linq;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Time.Data;
using ElleLia.VF.Interaction.Data;
using Example;
using Stubs.Interactables;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using Xunit;
using static Tests.FeatureTests;

namespace Tests
{
    /// <summary>
    /// The rules, branches and error paths that the module's parts rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Takes a lever definition named Definition that lists only Normal and hands it to
        /// DemoScene.Fill with alternating field names and values, as in Definition("Priority", 5)
        /// or Definition("Inputs", array, "Repeatable", true).
        /// </summary>
        private static InteractionDefinitionSO Definition(params object[] p_fields)
        {
            return DemoScene.Fill(DemoScene.Definition("Definition", InteractionInput.Normal), p_fields);
        }

        /// <summary>
        /// Looks in p_direction and steps one frame so selection updates. Returns whatever is then
        /// selected, or null.
        /// </summary>
        private static object Select(DemoScene p_scene, Vector3 p_direction)
        {
            p_scene.Look(p_direction);
            p_scene.Frames();
            return p_scene.Interaction.SelectedInteractable;
        }

        [Fact]
        public void SelectionNeedsAFirstHitOnAnInteractionLayerAndTheBestSelectableManager()
        {
            DemoScene scene = new DemoScene();
            // Safe sits behind a wall on WALL_LAYER at z 1. The first hit straight ahead is the
            // wall, so nothing is selected even though Safe is interactable.
            scene.AddInteractable(scene.AddObject("Safe", new Vector3(0, 0, 1.8f)), false, Definition());
            scene.AddObject("Wall", new Vector3(0, 0, 1), DemoScene.WALL_LAYER);
            // Rock is interactable but is itself on WALL_LAYER, so looking at it selects nothing.
            scene.AddInteractable(scene.AddObject("Rock", new Vector3(1.5f, 0, 0), DemoScene.WALL_LAYER), false, Definition());
            GameObject holder = new GameObject("Holder");
            // The hit collider belongs to Handle, but the manager is added to its parent Holder.
            // Looking at Handle still selects Holder's manager.
            scene.AddObject("Handle", new Vector3(-1.5f, 0, 0)).transform.parent = holder.transform;
            InteractableObjectManager held = scene.AddInteractable(holder, false, Definition())[0];
            // Shelf carries four managers with priorities 1, 5, 5 and 9. The 9 is made
            // unselectable, so the test expects the first 5, shelf[1], to win over both the 1 and
            // its equal shelf[2].
            InteractableObjectManager[] shelf = scene.AddInteractable(scene.AddObject("Shelf", new Vector3(0, 0, -1.5f)), false,
                Definition("Priority", 1), Definition("Priority", 5), Definition("Priority", 5), Definition("Priority", 9));
            shelf[3].CanBeSelected = false;
            InteractionDefinitionSO hidden = Definition();
            scene.AddInteractable(scene.AddObject("Hidden", new Vector3(0, 1.5f, 0)), false, hidden);
            // The handler rejects the hidden definition, so looking up at Hidden selects nothing.
            scene.Interaction.OnCanShowInteraction += p_definition => p_definition != hidden;

            Assert.Null(Select(scene, new Vector3(0, 0, 1)));
            Assert.Null(Select(scene, new Vector3(1, 0, 0)));
            Assert.Same(held, Select(scene, new Vector3(-1, 0, 0)));
            Assert.Same(shelf[1], Select(scene, new Vector3(0, 0, -1)));
            Assert.Null(Select(scene, new Vector3(0, 1, 0)));
        }

        [Fact]
        public void NothingStartsForAnUnlistedInputWhilePausedAirborneJumpingVetoedBusyOrUnavailable()
        {
            DemoScene scene = SceneWithLever(out InteractableObjectManager lever);
            GameplayInputLayout input = scene.Input.GameplayInputLayout;
            int started = 0;
            scene.Interaction.OnStartInteraction += (_, _) => started++;

            // Each Perform below meets one blocking condition, reset before the next one:
            // Alternative is not in the lever's list, time is paused, the player is airborne, the
            // player is jumping, or OnCanStartInteraction vetoes.
            input.InteractionAlternative.Perform();
            scene.Time.CurrentTimeMode = TimeMode.Pause;
            input.Interaction.Perform();
            scene.Time.CurrentTimeMode = TimeMode.Play;
            scene.Movement.IsGrounded = false;
            input.Interaction.Perform();
            scene.Movement.IsGrounded = true;
            scene.Movement.IsJumping = true;
            input.Interaction.Perform();
            scene.Movement.IsJumping = false;
            bool veto = true;
            // The handler captures veto by reference, so setting it false afterwards lifts the
            // veto for the rest of the test.
            scene.Interaction.OnCanStartInteraction += () => !veto;
            input.Interaction.Perform();
            veto = false;
            Assert.Equal(0, started);

            // With nothing selected, Perform starts the animation. A second Perform while it plays
            // starts nothing. Two more frames, three in all since looking ahead, let the animation
            // event start the use.
            scene.Look(Up);
            scene.Frames();
            input.Interaction.Perform();
            scene.Look(Ahead);
            scene.Frames();
            input.Interaction.Perform();
            Assert.Equal(0, started);
            scene.Frames(2);
            Assert.Equal(1, started);

            // Chest's definition has InteractionAvailable set to false, so Perform on it starts
            // nothing and the count stays 1.
            scene.AddInteractable(scene.AddObject("Chest", new Vector3(1.5f, 0, 0)), false, Definition("InteractionAvailable", false));
            scene.Look(new Vector3(1, 0, 0));
            scene.Frames(10);
            input.Interaction.Perform();
            Assert.Equal(1, started);
        }

        [Fact]
        public void AFallbackAnimationAfterAJumpStillStartsTheUseFromItsEvent()
        {
            DemoScene scene = SceneWithLever(out _);
            // The test expects an animation started after a jump to still start the use from its
            // event once the lever is back in view.
            scene.Movement.Jump();
            scene.Movement.IsJumping = false;
            scene.Look(Up);
            scene.Frames();

            scene.Input.GameplayInputLayout.Interaction.Perform();
            scene.Look(Ahead);
            scene.Frames(3);
            Assert.NotNull(scene.Interaction.CurrentInteraction);
        }

        [Fact]
        public void ARepeatableHeldUseRepeatsUntilThatInputIsCanceled()
        {
            // The definition accepts only HoldNormal and is repeatable.
            DemoScene scene = SceneWithLever(out InteractableObjectManager lever, Definition("Inputs", new[] { InteractionInput.HoldNormal }, "Repeatable", true));

            scene.Input.GameplayInputLayout.HoldInteraction.Perform();
            Assert.True(scene.Interaction.IsHolding);
            // Thirteen held frames give two uses.
            scene.Frames(13);
            Assert.Equal(2, lever.UseCount);
            // Cancelling Interaction, which is not the held input, does not stop the repeats, so
            // seven more frames bring a third use.
            scene.Input.GameplayInputLayout.Interaction.Cancel();
            scene.Frames(7);
            Assert.Equal(3, lever.UseCount);
            // Cancelling HoldInteraction stops the repeats. Twenty further frames add only one
            // more use, for four in all.
            scene.Input.GameplayInputLayout.HoldInteraction.Cancel();
            scene.Frames(20);
            Assert.Equal(4, lever.UseCount);
        }

        [Fact]
        public void ADelayedUseStartsOnlyOnceReleased()
        {
            DemoScene scene = new DemoScene();
            // With the flag set to true, Perform does not start the use at once: one frame later
            // there is still no start, and it comes on the second frame.
            InteractableObjectManager crate = scene.AddInteractable(scene.AddObject("Crate", new Vector3(0, 0, 1.5f)), true, Definition())[0];
            scene.Look(Ahead);
            scene.Frames();
            int started = 0;
            scene.Interaction.OnStartInteraction += (_, _) => started++;

            scene.Input.GameplayInputLayout.Interaction.Perform();
            scene.Frames();
            Assert.Equal(0, started);
            scene.Frames();
            Assert.Equal(1, started);
        }

        [Fact]
        public void AResetMovementUseDisablesTheGameplayLayoutsUntilItFinishes()
        {
            DemoScene scene = SceneWithLever(out _, Definition("ResetMovement", true));
            scene.Movement.Velocity = new Vector3(1, 0, 0);
            InputLayout[] layouts = { InputLayout.Gameplay_Default, InputLayout.Gameplay_Movement };

            // A ResetMovement use disables both gameplay layouts and zeroes the velocity set just
            // before. Six frames later the use has finished and both layouts are enabled again.
            scene.Input.GameplayInputLayout.Interaction.Perform();
            Assert.All(layouts, p_layout => Assert.False(scene.Input.IsLayoutEnabled(p_layout)));
            Assert.Equal(0, scene.Movement.Velocity.magnitude);
            scene.Frames(6);
            Assert.All(layouts, p_layout => Assert.True(scene.Input.IsLayoutEnabled(p_layout)));
        }

        [Fact]
        public void EachBlockerNeedsItsOwnUnlockAndTheFirstIsNotified()
        {
            DemoScene scene = SceneWithLever(out InteractableObjectManager lever);
            InteractionDefinitionSO[] definitions = { lever.InteractionDefinition };
            object first = new object(), second = new object();
            LocalizedString.StringTable["first"] = "First blocker";
            scene.Interaction.BlockInteractions(definitions, new InteractionBlockerData { Blocker = first, Notification = new LocalizedString("first") });
            // Two blockers stack on the same definition. Only the first one's notification is
            // printed.
            scene.Interaction.BlockInteractions(definitions, new InteractionBlockerData { Blocker = second, Notification = new LocalizedString("second") });

            Assert.Contains("[Notification] First blocker", Printed(scene.Input.GameplayInputLayout.Interaction.Perform));
            // Unlocking with the first reference, then with an unrelated new object, leaves the
            // second blocker in place, so nothing starts. The use starts only once the second
            // reference is unlocked.
            scene.Interaction.UnlockInteractions(definitions, first);
            scene.Interaction.UnlockInteractions(definitions, new object());
            scene.Input.GameplayInputLayout.Interaction.Perform();
            Assert.Null(scene.Interaction.CurrentInteraction);
            scene.Interaction.UnlockInteractions(definitions, second);
            scene.Input.GameplayInputLayout.Interaction.Perform();
            Assert.NotNull(scene.Interaction.CurrentInteraction);
        }

        [Fact]
        public void FocusModeNeedsStaminaToEnterNotToLeaveAndEndsWhenDrained()
        {
            DemoScene scene = new DemoScene();
            InputController toggle = scene.Input.GameplayInputLayout.ToggleFocusMode;
            bool veto = false;
            int changes = 0;
            scene.Focus.OnFocusModeChanged += _ => changes++;
            // While veto is true, the toggle makes no change in either direction.
            scene.Focus.CanUseFocusMode += () => !veto;

            // DisableFocus while focus is already off raises no change, as the zero count below
            // confirms.
            scene.Focus.DisableFocus();
            // Stamina of 9.9 is not enough to enter focus mode. At 10.1 the first toggle enters
            // it, and the second toggle straight after makes no change, so the count is 1.
            scene.Stamina.Value = 9.9f;
            toggle.Perform();
            Assert.Equal(0, changes);
            scene.Stamina.Value = 10.1f;
            toggle.Perform();
            toggle.Perform();
            Assert.Equal(1, changes);
            scene.Frames(11);
            // After eleven frames the veto also blocks leaving. Once the veto is lifted, the
            // toggle leaves, making two changes.
            veto = true;
            toggle.Perform();
            Assert.Equal(1, changes);
            veto = false;
            toggle.Perform();
            Assert.Equal(2, changes);

            // Back at 10.1 stamina the toggle enters again. Sixty frames then drain stamina below
            // 0.2 and focus turns off on its own, so the count reaches four and the camera effect
            // is off.
            scene.Stamina.Value = 10.1f;
            scene.Frames(11);
            toggle.Perform();
            scene.Frames(60);
            Assert.Equal(4, changes);
            Assert.False(scene.Camera.IsFocusEffectOn);
            Assert.True(scene.Stamina.Value < 0.2f);
        }

        [Fact]
        public void AnUnavailableDefinitionShowsItsOwnTextOrTheStockText()
        {
            DemoScene scene = new DemoScene();
            LocalizedString.StringTable["stuck"] = "It is stuck";
            // Chest has its own unavailability text, while Barrel has none.
            scene.AddInteractable(scene.AddObject("Chest", new Vector3(0, 0, 1.5f)), false, Definition("InteractionAvailable", false, "UnavailabilityLocalizedText", new LocalizedString("stuck")));
            scene.AddInteractable(scene.AddObject("Barrel", new Vector3(0, 0, -1.5f)), false, Definition("InteractionAvailable", false));
            TextMeshProUGUI custom = scene.Panel.GetReference<TextMeshProUGUI>("Custom Not Available Text");
            TextMeshProUGUI stock = scene.Panel.GetReference<TextMeshProUGUI>("Not Available Text");

            Select(scene, Ahead);
            // Selecting Chest reverses the available case: child 0 is off and child 8 is on. The
            // custom text shows the resolved string and the stock text is hidden. Selecting Barrel
            // shows the stock text instead.
            Assert.Equal((false, true), (scene.Panel.Transform.GetChild(0).gameObject.activeSelf, scene.Panel.Transform.GetChild(8).gameObject.activeSelf));
            Assert.Equal((true, false, "It is stuck"), (custom.gameObject.activeSelf, stock.gameObject.activeSelf, custom.text));
            Select(scene, new Vector3(0, 0, -1));
            Assert.Equal((false, true), (custom.gameObject.activeSelf, stock.gameObject.activeSelf));
        }

        [Fact]
        public void DefinitionTextsAreEmptyOutOfRangeAndTheUnavailabilityTextWhenUnavailable()
        {
            LocalizedString.StringTable["stuck"] = "It is stuck";
            InteractionDefinitionSO lever = DemoScene.Definition("Lever", InteractionInput.Normal);
            InteractionDefinitionSO chest = Definition("InteractionAvailable", false, "UnavailabilityLocalizedText", new LocalizedString("stuck"));

            // A definition built with no inputs reports NONE as its Input.
            Assert.Equal(InteractionInput.NONE, DemoScene.Definition("Empty").Input);
            // The lever lists one input, so indices -1 and 1 are both out of range and give an
            // empty string.
            Assert.Equal(("", ""), (lever.GetInteractionText(-1), lever.GetInteractionText(1)));
            // An unavailable definition returns its unavailability text for index 0 and still an
            // empty string for index 1.
            Assert.Equal(("It is stuck", ""), (chest.GetInteractionText(0), chest.GetInteractionText(1)));
        }

        [Fact]
        public void GhostMaterialsPreferAnExactMaterialThenANameThenTheFirstElement()
        {
            Material wood = new Material { name = "Wood" }, glass = new Material { name = "Glass" };
            // The third element's default is a different Glass material object that shares the
            // name Glass.
            GhostMaterial[] elements =
            {
                new GhostMaterial { DefaultMat = wood, GhostMat = new Material { name = "Wood_Ghost" } },
                new GhostMaterial { DefaultMat = glass, GhostMat = new Material { name = "Glass_Ghost" } },
                new GhostMaterial { DefaultMat = new Material { name = "Glass" }, GhostMat = new Material { name = "Tinted_Ghost" } }
            };
            GhostMaterialsDatabaseSO ghosts = DemoScene.Asset<GhostMaterialsDatabaseSO>("Ghosts");
            Renderer renderer = new GameObject("Window").AddComponent<Renderer>();
            renderer.sharedMaterials = new[] { glass, new Material { name = "Stone" } };

            // With no elements set, the lookup returns nothing.
            Assert.Empty(ghosts.GetGhostMaterials(renderer));
            ghosts.Elements = elements;
            // Glass matches its own element by reference, giving Glass_Ghost rather than the name
            // match Tinted_Ghost. Stone matches nothing by reference or by name, so it falls back
            // to element 0, Wood_Ghost.
            Assert.Equal(new[] { "Glass_Ghost", "Wood_Ghost" }, ghosts.GetGhostMaterials(renderer).Select(m => m.name));
            // Default materials follow the same choice: glass keeps itself, and Stone is replaced
            // by element 0's wood.
            Assert.Equal(new[] { glass, wood }, ghosts.GetDefaultMaterials(renderer));
        }
    }
}

/*
 * Drives the demo scene from Main as a scripted session and prints what it observes. Main places
 * interactables around the camera at the origin, then alternates Look, Frames and input Perform
 * calls. After each step it reads state from the interaction and camera managers, the prompt panel
 * and the tutorial notes. Later sections check definition texts and the ghost material lookup on
 * their own, and the project is disposed at the end.
 */
using System;
using System.Linq;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using Stubs.Interactables;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

namespace Example
{
    /// <summary>
    /// The host's part: builds the demo scene, runs frames and performs inputs, and prints what the
    /// module did in each of its parts.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            DemoScene scene = new DemoScene();
            // The lever has two inputs, so two texts: index 0 reads Use and index 1 Hold to use,
            // by Definition's Hold prefix rule.
            InteractionDefinitionSO leverDefinition = DemoScene.Definition("Lever_Definition", InteractionInput.Normal, InteractionInput.HoldAlternative);
            // The lever is placed 1.5 units straight ahead of the camera at the origin and is not
            // delayed; [0] takes the one manager its single definition made.
            InteractableObjectManager lever = scene.AddInteractable(scene.AddObject("Lever", new Vector3(0, 0, 1.5f)), false, leverDefinition)[0];
            // The crate lies along +x and is delayed, which the uses-started counter below shows
            // against the frames run.
            InteractableObjectManager crate = scene.AddInteractable(scene.AddObject("Crate", new Vector3(1.5f, 0, 0)), true, DemoScene.Definition("Crate_Definition", InteractionInput.Normal))[0];
            // Fill after Definition overrides two fields: the chest is unavailable and has its own
            // text key, stuck, which reads It is stuck.
            InteractionDefinitionSO stuckDefinition = DemoScene.Fill(DemoScene.Definition("Chest_Definition", InteractionInput.Normal), "InteractionAvailable", false, "UnavailabilityLocalizedText", new LocalizedString("stuck"));
            scene.AddInteractable(scene.AddObject("Chest", new Vector3(-1.5f, 0, 0)), false, stuckDefinition);
            // The barrel is unavailable but keeps Definition's empty unavailability text.
            scene.AddInteractable(scene.AddObject("Barrel", new Vector3(0, 0, -1.5f)), false, DemoScene.Fill(DemoScene.Definition("Barrel_Definition", InteractionInput.Normal), "InteractionAvailable", false));
            // The safe's direction is (1, 0, -1), and the wall sits on that same line at half the
            // distance, (0.6, 0, -0.6), with a 0.3 radius, so a look toward the safe passes
            // through the wall first.
            scene.AddInteractable(scene.AddObject("Safe", new Vector3(1.2f, 0, -1.2f)), false, DemoScene.Definition("Safe_Definition", InteractionInput.Normal));
            scene.AddObject("Wall", new Vector3(0.6f, 0, -0.6f), DemoScene.WALL_LAYER);
            // The text set on child 0 is found by its object name under the panel.
            TextMeshProUGUI promptText = scene.Panel.GetReference<TextMeshProUGUI>("Prompt Text");
            int starts = 0;
            // Starts are counted from the event, to tell when the delayed crate's use begins.
            scene.Interaction.OnStartInteraction += (_, _) => starts++;

            Console.WriteLine("Scene service: the key of each input");
            foreach (InteractionInput input in Enum.GetValues<InteractionInput>())
            {
                // An input with no key shown yields null, which is printed as the word.
                Console.WriteLine($"   {input}: {scene.InteractionScene.GetInputBindingString(input) ?? "null"}");
            }

            Console.WriteLine("Aim, selection and prompt: looking at a safe behind a wall, then at the lever");
            // This looks through the wall at the safe; a frame is run before the selection is
            // read.
            scene.Look(new Vector3(1, 0, -1));
            scene.Frames();
            Console.WriteLine($"   selected: {scene.Interaction.SelectedInteractable?.InteractableName ?? "nothing"}");
            scene.Look(new Vector3(0, 0, 1));
            scene.Frames();
            Console.WriteLine($"   selected: {scene.Interaction.SelectedInteractable?.InteractableName}, prompt: \"{promptText.text}\", panel shown: {scene.Panel.gameObject.activeSelf}");

            Console.WriteLine("Use: E on the lever, then holding R");
            // E goes to the lever; the interaction note is read right after, to see whether
            // starting a use closed it.
            scene.Input.GameplayInputLayout.Interaction.Perform();
            Console.WriteLine($"   started: {scene.Interaction.CurrentInteraction != null}, command {scene.Interaction.CommandIndex}; note \"{scene.InteractionNote.Format}\" open: {scene.InteractionNote.IsActive}");
            // Six frames of 0.1 s cover 0.6 s, the reach animation's length.
            scene.Frames(6);
            // No Cancel follows, so R stays held through the next six frames.
            scene.Input.GameplayInputLayout.HoldInteractionAlternative.Perform();
            Console.WriteLine($"   lever uses: {lever.UseCount}; holding: {scene.Interaction.IsHolding}, command {scene.Interaction.CommandIndex}");
            scene.Frames(6);
            Console.WriteLine($"   lever uses: {lever.UseCount}; {leverDefinition.GetInteractionText(scene.Interaction.CommandIndex)}");
            scene.Look(new Vector3(1, 0, 0));
            scene.Frames();
            scene.Input.GameplayInputLayout.Interaction.Perform();
            // CurrentInteraction is read without a null check, so a use must be current right
            // after E.
            Console.WriteLine($"   crate: delayed {scene.Interaction.CurrentInteraction.IsDelayed}, uses started {starts}");
            // The counter is read again two frames later, to show when the delayed use counts as
            // started.
            scene.Frames(2);
            Console.WriteLine($"   released: uses started {starts}");
            scene.Frames(6);
            Console.WriteLine($"   crate uses after the delay and the work: {crate.UseCount}");

            Console.WriteLine("Blocking the lever, then unlocking it");
            scene.Look(new Vector3(0, 0, 1));
            scene.Frames();
            // Any object can be the blocker key, and unlocking with the same object removes this
            // block; the first E comes while the block is in place, the second after it is
            // removed.
            object puzzle = new object();
            scene.Interaction.BlockInteractions(new[] { leverDefinition }, new InteractionBlockerData { Blocker = puzzle, Notification = new LocalizedString("blocked") });
            scene.Input.GameplayInputLayout.Interaction.Perform();
            scene.Interaction.UnlockInteractions(new[] { leverDefinition }, puzzle);
            scene.Input.GameplayInputLayout.Interaction.Perform();
            scene.Frames(6);
            Console.WriteLine($"   lever uses: {lever.UseCount}");

            Console.WriteLine("Prompt: the chest (its own text), the barrel (stock text), then nothing");
            foreach (Vector3 direction in new[] { new Vector3(-1, 0, 0), new Vector3(0, 0, -1) })
            {
                scene.Look(direction);
                scene.Frames();
                // The custom text is tried first, so when both are active it wins; First throws if
                // neither is active.
                TextMeshProUGUI shown = new[] { "Custom Not Available Text", "Not Available Text" }.Select(scene.Panel.GetReference<TextMeshProUGUI>).First(t => t.gameObject.activeSelf);
                Console.WriteLine($"   {scene.Interaction.SelectedInteractable.InteractableName}: panel 8 shown {scene.Panel.Transform.GetChild(8).gameObject.activeSelf}, \"{shown.text}\"");
            }

            // Straight up, nothing lies in the aim; the selection and the panel are read after one
            // frame.
            scene.Look(new Vector3(0, 1, 0));
            scene.Frames();
            Console.WriteLine($"   looking up: selected {scene.Interaction.SelectedInteractable?.InteractableName ?? "nothing"}, panel shown: {scene.Panel.gameObject.activeSelf}");

            Console.WriteLine("Fallback animation: E with nothing selected, then again with a jump");
            // E with nothing selected sets off the reach animation on its own.
            scene.Input.GameplayInputLayout.Interaction.Perform();
            Console.WriteLine($"   in animation: {scene.Interaction.IsInAnimation}");
            scene.Look(new Vector3(0, 0, 1));
            // Three 0.1 s frames reach the animation's event time of 0.3 s while the lever is in
            // view.
            scene.Frames(3);
            Console.WriteLine($"   its event started a use from the animation: {scene.Interaction.CurrentInteraction != null && scene.Interaction.FromAnimationEvent}");
            scene.Frames(6);
            scene.Look(new Vector3(0, 1, 0));
            scene.Frames();
            // E is pressed and a jump follows at once, before any frame, to see whether the jump
            // ends the animation.
            scene.Input.GameplayInputLayout.Interaction.Perform();
            scene.Movement.Jump();
            Console.WriteLine($"   after the jump: in animation {scene.Interaction.IsInAnimation}, animator state {scene.Animator.Animator.State ?? "none"}");
            // The jump flag is cleared here so the focus mode steps below start with the player
            // not jumping.
            scene.Movement.IsJumping = false;

            Console.WriteLine($"Focus mode and its tutorial note: \"{scene.FocusNote.GetDisplayText()}\"");
            // Stamina is set to a known 20 so that its change over 11 frames of 0.1 s, 1.1 s in
            // all, can be read from the printed value.
            scene.Stamina.Value = 20;
            scene.Input.GameplayInputLayout.ToggleFocusMode.Perform();
            Console.WriteLine($"   on: {scene.Camera.IsFocusEffectOn}, switching: {scene.Camera.IsSwitchingFocusMode}, note open: {scene.FocusNote.IsActive}");
            scene.Frames(11);
            Console.WriteLine($"   stamina after 1.1 s: {scene.Stamina.Value:0.0}");
            scene.Input.GameplayInputLayout.ToggleFocusMode.Perform();
            Console.WriteLine($"   off: {!scene.Camera.IsFocusEffectOn}, stamina {scene.Stamina.Value:0.0}");

            Console.WriteLine("Definition data");
            // No inputs gives empty input and text arrays.
            InteractionDefinitionSO empty = DemoScene.Definition("Empty_Scheme_Definition");
            // Index 2 is asked for though the lever has two texts.
            Console.WriteLine($"   lever: input {leverDefinition.Input}, texts \"{leverDefinition.GetInteractionText(0)}\" \"{leverDefinition.GetInteractionText(1)}\" \"{leverDefinition.GetInteractionText(2)}\", name \"{leverDefinition.ElementName}\"");
            Console.WriteLine($"   chest: \"{stuckDefinition.GetInteractionText(0)}\"; no inputs: {empty.Input}, name \"{empty.ElementName}\"");

            Console.WriteLine("Ghost materials of a two-slot renderer");
            Material wood = new Material { name = "Wood" };
            Material glass = new Material { name = "Glass" };
            GhostMaterialsDatabaseSO ghosts = DemoScene.Asset<GhostMaterialsDatabaseSO>("Ghost_Materials");
            ghosts.Elements = new[]
            {
                new GhostMaterial { DefaultMat = wood, GhostMat = new Material { name = "Wood_Ghost" } },
                new GhostMaterial { DefaultMat = glass, GhostMat = new Material { name = "Glass_Ghost" } }
            };
            Renderer renderer = new GameObject("Shelf").AddComponent<Renderer>();
            // The first slot is a different material from glass whose name only adds (Instance),
            // as Unity names instantiated materials; the second slot is the wood object itself.
            renderer.sharedMaterials = new[] { new Material { name = "Glass (Instance)" }, wood };
            Console.WriteLine($"   ghost: {string.Join(", ", ghosts.GetGhostMaterials(renderer).Select(m => m.name))}; default: {string.Join(", ", ghosts.GetDefaultMaterials(renderer).Select(m => m.name))}");

            // The project disposes its child containers, the scene and then the objects below it,
            // before its own elements.
            scene.Project.Dispose();
        }
    }
}

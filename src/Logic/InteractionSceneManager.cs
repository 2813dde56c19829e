/*
 * Scene service that holds the interaction config and maps each InteractionInput value to one of
 * the gameplay layout's interaction controllers. The input manager is normally fetched in
 * InitializeElement but is also looked up on demand, so lookups before initialization still work.
 * GetInputBindingString builds on the controller lookup to produce text for prompts.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Interaction.Data;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ElleLia.VF.Interaction.Logic
{
    public class InteractionSceneManager : LogicManager<ISceneContainer>, IInteractionSceneManager
    {
        private IInputSceneManager _inputSceneManager;

        public InteractionSceneConfigSO Config { get; }

        public InteractionSceneManager(ISceneContainer p_container, InteractionSceneConfigSO p_config) : base(p_container)
        {
            Config = p_config;
        }

        public void InitializeElement()
        {
            _inputSceneManager = Container.GetElement<IInputSceneManager>();
        }

        public InputController GetInputController(InteractionInput p_input)
        {
            // Covers calls made before InitializeElement has run.
            if (_inputSceneManager == null)
            {
                _inputSceneManager = Container.GetElement<IInputSceneManager>();
            }

            // Each value except NONE maps to its own layout controller. NONE, or any unlisted
            // value, falls through to the error log and returns null; for example, NONE logs
            // "Unexpected input value "NONE"".
            switch (p_input)
            {
                case InteractionInput.Normal: return _inputSceneManager.GameplayInputLayout.Interaction;
                case InteractionInput.HoldNormal: return _inputSceneManager.GameplayInputLayout.HoldInteraction;
                case InteractionInput.Alternative: return _inputSceneManager.GameplayInputLayout.InteractionAlternative;
                case InteractionInput.HoldAlternative: return _inputSceneManager.GameplayInputLayout.HoldInteractionAlternative;
                case InteractionInput.ToolInHand: return _inputSceneManager.GameplayInputLayout.InteractionUseTool;
                case InteractionInput.HoldToolInHand: return _inputSceneManager.GameplayInputLayout.HoldInteractionUseTool;
            }

            Debug.LogError($"Unexpected input value \"{p_input}\"");

            return null;
        }

        public string GetInputBindingString(InteractionInput p_input)
        {
            InputController controller = GetInputController(p_input);

            // A missing controller gives null rather than an empty string.
            if (controller == null)
            {
                return null;
            }

            return controller.Action.GetBindingDisplayString(NamingHelper.BINDING_TAG);
        }
    }
}

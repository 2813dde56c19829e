// Stand-in for the maker's input service, ElleLia.Core.Input: gameplay input controllers that the host
// performs and cancels, silent while their layout is disabled. Written from the module's calls.
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine.InputSystem;

namespace ElleLia.Core.Input.Logic
{
    public enum InputLayout
    {
        Gameplay_Default,
        Gameplay_Movement
    }

    public static class NamingHelper
    {
        /// <summary>
        /// The binding group whose keys are shown to the player.
        /// </summary>
        public const string BINDING_TAG = "Keyboard&Mouse";
    }

    public interface IInputSceneManager : ILogicManager<ISceneContainer>
    {
        GameplayInputLayout GameplayInputLayout { get; }

        bool IsLayoutEnabled(InputLayout p_layout);
        void EnableLayout(InputLayout p_layout);
        void DisableLayout(InputLayout p_layout);
    }

    public class InputController
    {
        public event Action OnPerformed;
        public event Action OnCanceled;

        private readonly IInputSceneManager _manager;
        private readonly InputLayout _layout;

        public InputController(IInputSceneManager p_manager, InputLayout p_layout, string p_bindingPath)
        {
            _manager = p_manager;
            _layout = p_layout;
            Action = new InputAction(p_bindingPath);
        }

        public InputAction Action { get; }

        public void Perform()
        {
            if (_manager.IsLayoutEnabled(_layout))
            {
                OnPerformed?.Invoke();
            }
        }

        public void Cancel()
        {
            if (_manager.IsLayoutEnabled(_layout))
            {
                OnCanceled?.Invoke();
            }
        }
    }

    public class GameplayInputLayout
    {
        public GameplayInputLayout(IInputSceneManager p_manager)
        {
            Interaction = new InputController(p_manager, InputLayout.Gameplay_Default, "<Keyboard>/e");
            HoldInteraction = new InputController(p_manager, InputLayout.Gameplay_Default, "<Keyboard>/e");
            InteractionAlternative = new InputController(p_manager, InputLayout.Gameplay_Default, "<Keyboard>/r");
            HoldInteractionAlternative = new InputController(p_manager, InputLayout.Gameplay_Default, "<Keyboard>/r");
            InteractionUseTool = new InputController(p_manager, InputLayout.Gameplay_Default, "<Mouse>/leftButton");
            HoldInteractionUseTool = new InputController(p_manager, InputLayout.Gameplay_Default, "<Mouse>/leftButton");
            ToggleFocusMode = new InputController(p_manager, InputLayout.Gameplay_Default, "<Keyboard>/f");
        }

        public InputController Interaction { get; }
        public InputController HoldInteraction { get; }
        public InputController InteractionAlternative { get; }
        public InputController HoldInteractionAlternative { get; }
        public InputController InteractionUseTool { get; }
        public InputController HoldInteractionUseTool { get; }
        public InputController ToggleFocusMode { get; }
    }

    public class InputSceneManager : LogicManager<ISceneContainer>, IInputSceneManager
    {
        private readonly HashSet<InputLayout> _disabledLayouts = new HashSet<InputLayout>();

        public InputSceneManager(ISceneContainer p_container) : base(p_container)
        {
            GameplayInputLayout = new GameplayInputLayout(this);
        }

        public GameplayInputLayout GameplayInputLayout { get; }

        public bool IsLayoutEnabled(InputLayout p_layout)
        {
            return !_disabledLayouts.Contains(p_layout);
        }

        public void EnableLayout(InputLayout p_layout)
        {
            _disabledLayouts.Remove(p_layout);
        }

        public void DisableLayout(InputLayout p_layout)
        {
            _disabledLayouts.Add(p_layout);
        }
    }
}

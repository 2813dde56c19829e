/*
 * Tutorial note that removes itself once the player enters focus mode. Activate subscribes to the
 * player's focus-mode manager and Deactivate unsubscribes, so Deactivate relies on the reference
 * set by Activate. The display text fills the inherited format with the display string of the
 * focus toggle's binding.
 */
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
using UnityEngine.InputSystem;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Input.Logic;

namespace ElleLia.VF.Interaction.Logic
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Inspector Mode Tutorial Note", fileName = "Inspector_Mode_Tutorial_Note")]
    public class InspectorModeTutorialNoteSO : TutorialNoteSO
    {
        private IFocusModePlayerManager _focusModeManager;

        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);

            _focusModeManager = p_playerContainer.GetElement<IFocusModePlayerManager>();
            _focusModeManager.OnFocusModeChanged += FocusModeChangedHandler;
        }

        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);

            _focusModeManager.OnFocusModeChanged -= FocusModeChangedHandler;
        }

        /// <summary>
        /// Leaving focus mode is ignored; only a change to true destroys the note.
        /// </summary>
        private void FocusModeChangedHandler(bool p_isInFocusMode)
        {
            if (p_isInFocusMode == false)
            {
                return;
            }

            Destroy();
        }

        public override string GetDisplayText()
        {
            // DontIncludeInteractions keeps input interactions such as hold out of the binding
            // text.
            return string.Format(Format, _inputSceneManager.GameplayInputLayout.ToggleFocusMode.Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions));
        }
    }
}

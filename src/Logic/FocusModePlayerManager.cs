/*
 * Toggles a per-player focus mode from the ToggleFocusMode input and drains stamina while it is
 * active. InitializeElement must run before ticks or toggles, because it fetches the stamina
 * statistic and subscribes to the input. DisposeElement removes that subscription. Each successful
 * toggle starts a camera switch, then flips the flag and raises OnFocusModeChanged. Each tick
 * charges that frame's stamina cost and turns focus off when the cost can't be paid.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Statistics.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Visualization.Logic;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    internal class FocusModePlayerInstaller : ObjectContainerInstaller
    {
        public override void Install()
        {
            // The installer only constructs the manager and keeps no reference to it.
            new FocusModePlayerManager(Container);
        }
    }

    internal class FocusModePlayerManager : LogicManager<IObjectContainer>, IFocusModePlayerManager
    {
        public event Action<bool> OnFocusModeChanged;
        /// <summary>
        /// When handlers are attached, toggling is skipped if their combined result is false. With
        /// no handlers, toggling is allowed.
        /// </summary>
        public event BoolDelegate CanUseFocusMode;

        private readonly InteractionSceneConfigSO _interactionConfig;
        private readonly IInputSceneManager _inputSceneManager;
        private readonly ICameraSceneManager _cameraManager;

        private IStatisticsObjectManager _statisticsManager;
        private IExhaustibleStatistic _staminaStatistic;

        private bool _isFocusModeOn;

        public FocusModePlayerManager(IObjectContainer p_container) : base(p_container)
        {
            _cameraManager = Container.Scene.GetElement<ICameraSceneManager>();
            _inputSceneManager = Container.Scene.GetElement<IInputSceneManager>();
            // Scene-level services are fetched here. Player-level statistics wait until
            // InitializeElement.
            _interactionConfig = Container.Scene.GetElement<IInteractionSceneManager>().Config;
        }

        public void InitializeElement()
        {
            _statisticsManager = Container.GetElement<IStatisticsObjectManager>();
            _staminaStatistic = _statisticsManager.GetExhaustibleStatistic(new UintID(196610u), true);
            _inputSceneManager.GameplayInputLayout.ToggleFocusMode.OnPerformed += ToggleFocusMode;
        }

        public void DisposeElement()
        {
            _inputSceneManager.GameplayInputLayout.ToggleFocusMode.OnPerformed -= ToggleFocusMode;
        }

        public void TickElement()
        {
            if (_isFocusModeOn)
            {
                // The cost is rate times frame time; at 2 per second and a 0.02 s frame, each tick
                // costs 0.04. If that can't be paid, focus turns off and nothing is charged for
                // the frame.
                if (_staminaStatistic.IsValueSufficient(_interactionConfig.FocusModeStaminaCostPerSec * Time.deltaTime) == false)
                {
                    // Turning off goes through the same gates as turning on. If a handler vetoes
                    // or the camera is still switching, focus stays on and the check repeats next
                    // tick.
                    ToggleFocusMode();

                    return;
                }

                _staminaStatistic.RemoveValue(_interactionConfig.FocusModeStaminaCostPerSec * Time.deltaTime);

            }
        }

        /// <summary>
        /// Can only turn focus off, and is still subject to the veto and camera-switch gates.
        /// </summary>
        public void DisableFocus()
        {
            if (_isFocusModeOn == false)
            {
                return;
            }

            ToggleFocusMode();
        }

        private void ToggleFocusMode()
        {
            if (CanUseFocusMode != null && CanUseFocusMode.InvokeAllMembers() == false)
            {
                return;
            }

            // Ignoring toggles during a camera transition means the flag only changes together
            // with a started switch.
            if (_cameraManager.IsSwitchingFocusMode)
            {
                return;
            }

            // The minimum applies only when entering. For example, with a minimum of 10, stamina 8
            // blocks turning on, but stamina 8 while already on just keeps draining.
            if (_isFocusModeOn == false
                && _staminaStatistic.IsValueSufficient(_interactionConfig.FocusModeMinStaminaRequired) == false)
            {
                return;
            }

            _cameraManager.SwitchFocusMode(
                _interactionConfig.FocusModeVignetteParams,
                _interactionConfig.FocusModeColorAdjustmentsParams,
                _interactionConfig.InspectorModeSwitchTime,
                this
                );

            // The flag flips after the camera call, so listeners see the new state.
            _isFocusModeOn = !_isFocusModeOn;

            OnFocusModeChanged?.Invoke(_isFocusModeOn);
        }
    }
}

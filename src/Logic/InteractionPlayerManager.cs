/*
 * Drives the player's interactions from the main camera's view. TickElement raycasts each tick,
 * keeps the selected interactable in step with what is hit, raises select and unselect events, and
 * replays a repeatable interaction while its input stays held. Input handlers record which of six
 * inputs fired and call Play. Play either starts an interaction on the selection when its
 * definition accepts that input, or plays a fallback animation whose first animation event tries
 * to start one. StartInteraction and FinishInteraction, reached through the Interaction's events,
 * toggle the busy flags and disable or re-enable the gameplay input layouts.
 */
using System;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Statistics.Logic;
using ElleLia.Core.Time.Data;
using ElleLia.Core.Time.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Notification.Logic;
using ElleLia.VF.Tutorial.Notes;
using UnityEngine;
using INotificationSceneManager = ElleLia.VF.Notification.Logic.INotificationSceneManager;

namespace ElleLia.VF.Interaction.Logic
{
    public class InteractionPlayerManager : InteractionObjectManager, IInteractionPlayerManager
    {
        public event Action<IInteractableObjectManager, RaycastHit> OnSelectInteractable;
        public event Action<IInteractableObjectManager, RaycastHit> OnChangeSelection;
        public event Action OnUnselectInteractable;

        /// <summary>
        /// If the check through InvokeAllMembers fails, the start is vetoed; without a valid
        /// selection a veto also suppresses the fallback animation.
        /// </summary>
        public event BoolDelegate OnCanStartInteraction;
        /// <summary>
        /// Asked with the new target's definition only when the selection would change; a false
        /// result keeps the target from being selected.
        /// </summary>
        public event BoolDelegate<InteractionDefinitionSO> OnCanShowInteraction;
        /// <summary>
        /// Position in the selected definition's Inputs that matched the current input, set on each
        /// start attempt with a valid selection; -1 means no match.
        /// </summary>
        public int CommandIndex { get; private set; }
        public bool IsHolding { get; private set; }
        
        /// <summary>
        /// True while the fallback interaction animation plays; cleared by the task's end callback,
        /// AnimationEndedHandler, a jump, or an interaction start or finish.
        /// </summary>
        public bool IsInAnimation => _isInAnimation;

        public InteractionInput CurrentInput => _currentInput;
        public IInteractableObjectManager SelectedInteractable => _selectedInteractableManager;
        /// <summary>
        /// Raw is whatever the last raycast resolved, before CanBeSelected and OnCanShowInteraction
        /// filtering; SelectedInteractable is the filtered result.
        /// </summary>
        public IInteractableObjectManager RawSelectedInteractable => _rawSelectedInteractableManager;
        public RaycastHit CurrentHit => _currentRaycastHit;

        public bool IsInteractionRepeatable => _isInteractionRepeatable;
        public bool IsFromRepeating => _isFromRepeating;

        /// <summary>
        /// Camera.main is looked up on every access, so the ray follows whichever camera is tagged
        /// main at that moment.
        /// </summary>
        protected override Vector3 RaycastOrigin => Camera.main.transform.position;

        protected override Vector3 RaycastDir => Camera.main.transform.forward;

        protected override float RaycastDistance => _config.RaycastRange;

        private readonly IInputSceneManager _inputSceneManager;
        private readonly ITimeProjectManager _time;
        private readonly InteractionSceneConfigSO _interactionSceneConfig;

        private IAnimatorObjectManager _animatorManager;
        private IStatisticsObjectManager _statisticsManager;
        private IMovementPlayerManager _movementManager;

        private RaycastHit _lastInteractableRaycastHit;
        private RaycastHit _currentRaycastHit;
        private InteractionInput _currentInput;
        private bool _isInInteraction;
        private bool _isInAnimation;
        private bool _isInteractionRepeatable;
        private bool _isFromRepeating;

        private IInteractableObjectManager _selectedInteractableManager;
        private IInteractableObjectManager _rawSelectedInteractableManager;
        private Action _unsubscribeInput;
        
        public InteractionPlayerManager(IObjectContainer p_container, InteractionObjectConfigSO p_config) : base(p_container, p_config)
        {
            _time = Container.Scene.Project.GetElement<ITimeProjectManager>(true);
            _inputSceneManager = Container.Scene.GetElement<IInputSceneManager>(true);
            _interactionSceneConfig = Container.Scene.GetElement<IInteractionSceneManager>(true).Config;
        }

        #region Interaction Definition
        public void InitializeElement()
        {
            _animatorManager = Container.GetElement<IAnimatorObjectManager>(true);
            _statisticsManager = Container.GetElement<IStatisticsObjectManager>(true);
            _movementManager = Container.GetElement<IMovementPlayerManager>(true);
            InitializeInput();

            // Interaction is allowed only while grounded and not jumping; Play treats a missing
            // CanInteract as refusal.
            CanInteract += () => _movementManager.IsGrounded && !_movementManager.IsJumping;

            // A jump cancels a running fallback animation and its pending event, see
            // MovementJumpedHandler.
            _movementManager.OnJumped += MovementJumpedHandler;

            _animatorManager.OnAnimationEnded += AnimationEndedHandler;
        }

        public void DisposeElement()
        {
            CanInteract = null;
            _movementManager.OnJumped -= MovementJumpedHandler;
            // Detaches the animation-event handler in case a fallback animation was still waiting
            // for its event.
            _animatorManager.Events.OnAnimationEvent -= AnimationEventHandler;
            _animatorManager.OnAnimationEnded -= AnimationEndedHandler;
            _unsubscribeInput?.Invoke();
            _unsubscribeInput = null;
        }

        private void InitializeInput()
        {
            // Each controller maps to one InteractionInput; the three Hold variants later set
            // IsHolding.
            SubscribeInput(_inputSceneManager.GameplayInputLayout.Interaction, InteractionInput.Normal);
            SubscribeInput(_inputSceneManager.GameplayInputLayout.HoldInteraction, InteractionInput.HoldNormal);
            SubscribeInput(_inputSceneManager.GameplayInputLayout.InteractionAlternative, InteractionInput.Alternative);
            SubscribeInput(_inputSceneManager.GameplayInputLayout.HoldInteractionAlternative, InteractionInput.HoldAlternative);
            SubscribeInput(_inputSceneManager.GameplayInputLayout.InteractionUseTool, InteractionInput.ToolInHand);
            SubscribeInput(_inputSceneManager.GameplayInputLayout.HoldInteractionUseTool, InteractionInput.HoldToolInHand);
        }

        /// <summary>
        /// Keeps the handlers so DisposeElement can take them off the scene's controllers again.
        /// </summary>
        private void SubscribeInput(InputController p_controller, InteractionInput p_input)
        {
            Action performed = () => InputPerformedHandler(p_input);
            Action canceled = () => InputCanceledHandler(p_input);
            p_controller.OnPerformed += performed;
            p_controller.OnCanceled += canceled;
            _unsubscribeInput += () =>
            {
                p_controller.OnPerformed -= performed;
                p_controller.OnCanceled -= canceled;
            };
        }

        public void TickElement()
        {
            // A miss clears the selection, raising OnUnselectInteractable only if something was
            // selected.
            if (!RaycastForInteractable(out _currentRaycastHit, out _rawSelectedInteractableManager))
            {
                if (_selectedInteractableManager != null)
                {
                    OnUnselectInteractable?.Invoke();
                    _selectedInteractableManager = null;
                }
                return;
            }

            if (_rawSelectedInteractableManager == null)
            {
                if (_selectedInteractableManager != null)
                {
                    OnUnselectInteractable?.Invoke();
                    _selectedInteractableManager = null;
                }
                return;
            }

            // Only a change of target is evaluated here; the same target on consecutive ticks goes
            // to the repeat branch.
            if (_selectedInteractableManager != _rawSelectedInteractableManager)
            {
                // If the new target can't be shown, the old selection is cleared as when nothing is hit.
                if (!_rawSelectedInteractableManager.CanBeSelected || !OnCanShowInteraction.InvokeAllMembers(_rawSelectedInteractableManager.InteractionDefinition))
                {
                    if (_selectedInteractableManager != null) OnUnselectInteractable?.Invoke();
                    _selectedInteractableManager = null;
                    return;
                }
                // Switching directly between two targets raises unselect for the old one before
                // select for the new one.
                if (_selectedInteractableManager != null) OnUnselectInteractable?.Invoke();
                _selectedInteractableManager = _rawSelectedInteractableManager;
                OnSelectInteractable?.Invoke(_selectedInteractableManager, _currentRaycastHit);
            }
            else
            {
                // While a repeatable interaction's input stays held, each tick on the same target
                // calls Play again, which returns early as long as the interaction or animation is
                // still running.
                if (_isInteractionRepeatable) Play(p_fromRepeating: true);
            }
        }

        private void Play(bool p_fromRepeating = false)
        {
            // Busy states stop every attempt, including repeats from TickElement.
            if (_isInInteraction || _isInAnimation) return;

            // Unlike the base TryStartInteraction, a null CanInteract here refuses the attempt.
            if (!CheckCanInteract()) return;

            // Stored for IsFromRepeating before any start, so a held repeat can be told apart from
            // a fresh press.
            _isFromRepeating = p_fromRepeating;
            bool isStartVetoed = CheckStartInteractionVetoed();
            // With a valid selection it starts only if nothing vetoes it and the current input is in
            // the definition's Inputs, and it never falls through to the fallback animation.
            if (_selectedInteractableManager != null && _selectedInteractableManager.CanBeSelected)
            {
                if (!isStartVetoed && CheckSelectedInteractableInteraction()) TryStartInteraction();
                return;
            }
            // With no valid selection, a veto leads to TryStartInteraction, which only clears the
            // repeat flag, so no fallback animation plays.
            if (isStartVetoed)
            {
                TryStartInteraction();
                return;
            }
            HandleInteractionAnimation();
        }

        private bool CheckCanInteract()
        {
            return CanInteract != null && CanInteract.InvokeAllMembers();
        }
        private bool CheckStartInteractionVetoed()
        {
            return OnCanStartInteraction != null && !OnCanStartInteraction.InvokeAllMembers();
        }

        private void InputPerformedHandler(InteractionInput p_input)
        {
            // Input is ignored entirely while time is paused, including the repeat flag update.
            if (_time.CurrentTimeMode == TimeMode.Pause) return;
            // The repeat flag is taken from the selection even when busy, so holding through a
            // running interaction lets TickElement resume repeats after it finishes.
            if (_selectedInteractableManager != null) _isInteractionRepeatable = _selectedInteractableManager.InteractionDefinition.Repeatable;
            if (_isInInteraction || _isInAnimation) return;
            _currentInput = p_input;
            // The three Hold inputs set IsHolding; any other input clears it.
            IsHolding = p_input is InteractionInput.HoldNormal or InteractionInput.HoldAlternative or InteractionInput.HoldToolInHand;
            Play();
        }

        private void InputCanceledHandler(InteractionInput p_input)
        {
            // Releasing an input other than the last performed one leaves repeating untouched.
            if (_currentInput != p_input) return;
            _isInteractionRepeatable = false;
        }
        #endregion
        #region Interaction events
        protected override void OnInteractionBlocked(InteractionBlockerData p_data)
        {
            // Blocks that carry no notification are silent.
            if (p_data.Notification != null)
            {
                _notificationManager.Print(new NonRepeatingNotification(p_data.Notification.GetLocalizedString(), p_data.NotificationIcon));
            }
        }

        protected override void StartInteraction()
        {
            _isInInteraction = true;
            _isInAnimation = false;
            // Only definitions with ResetMovement lock the gameplay layouts and reset movement,
            // while FinishInteraction re-enables both layouts either way.
            if (_selectedInteractableManager.InteractionDefinition.ResetMovement)
            {
                _inputSceneManager.DisableLayout(InputLayout.Gameplay_Default);
                _inputSceneManager.DisableLayout(InputLayout.Gameplay_Movement);
                _movementManager.Reset();
            }
        }

        protected override void FinishInteraction()
        {
            _isInInteraction = false;
            _isInAnimation = false;
            _inputSceneManager.EnableLayout(InputLayout.Gameplay_Default);
            _inputSceneManager.EnableLayout(InputLayout.Gameplay_Movement);
            // The base class sets CurrentInteraction again on the next successful start.
            CurrentInteraction = null;
        }

        private void HandleInteractionAnimation()
        {
            // Plays the scene config's generic interaction animation when no selection took the
            // input; a null task means nothing started and no flag or subscription changes.
            var animationTask = _animatorManager.Play(_interactionSceneConfig.InteractionAnimDefinition);
            if (animationTask == null) return;
            animationTask.Ended(() => _isInAnimation = false);
            // Each fallback animation's event may start the interaction once.
            _animatorManager.Events.OnAnimationEvent += AnimationEventHandler;
            _isInAnimation = true;
        }

        private void TryStartInteraction(bool p_fromAnimationEvent = false)
        {
            // Called from Play and from the first animation event; with no usable selection or no
            // matching input it only stops repeating.
            if (_selectedInteractableManager == null || !_selectedInteractableManager.CanBeSelected)
            {
                _isInteractionRepeatable = false;
                return;
            }
            CommandIndex = GetSelectedInteractableInteractionIndex();
            if (CommandIndex == -1)
            {
                _isInteractionRepeatable = false;
                return;
            }
            // On success, repeating follows the definition's Repeatable flag; any failure turns it
            // off.
            if (TryStartInteraction(_selectedInteractableManager, _currentRaycastHit, p_fromAnimationEvent))
                _isInteractionRepeatable = _selectedInteractableManager?.InteractionDefinition.Repeatable ?? false;
            else _isInteractionRepeatable = false;
        }

        private bool CheckSelectedInteractableInteraction()
        {
            return GetSelectedInteractableInteractionIndex() != -1;
        }

        /// <summary>
        /// Returns the first matching position; e.g. Inputs [Alternative, Normal] with current
        /// input Normal gives 1, and no match gives -1.
        /// </summary>
        private int GetSelectedInteractableInteractionIndex()
        {
            for (int i = 0; i < _selectedInteractableManager.InteractionDefinition.Inputs.Length; i++)
            {
                if (_selectedInteractableManager.InteractionDefinition.Inputs[i] == _currentInput) return i;
            }
            return -1;
        }

        private void AnimationEventHandler(string p_eventName)
        {
            // Unsubscribes after the first event so one animation starts at most one interaction.
            _animatorManager.Events.OnAnimationEvent -= AnimationEventHandler;
            TryStartInteraction(true);
        }

        private void AnimationEndedHandler(AnimationActionSO p_animation)
        {
            // Any animation ending clears the flag, not only the fallback one.
            _isInAnimation = false;
        }

        /// <summary>
        /// Rebind resets the Animator, cutting off the fallback animation, and the pending
        /// animation-event subscription is dropped so it cannot start an interaction later.
        /// </summary>
        private void MovementJumpedHandler()
        {
            _isInAnimation = false;
            _animatorManager.Events.OnAnimationEvent -= AnimationEventHandler;
            _animatorManager.Animator.Rebind();
        }
        #endregion
    }
}

// Stand-ins for the game's other modules (ElleLia.VF.Visualization, .Notification, .Movement,
// .Tutorial.Notes): the camera's focus-mode switch, printed notifications, the player's movement state
// and tutorial notes. Written from the module's calls; not the game's code.
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Visualization.Data;
using UnityEngine;

namespace ElleLia.VF.Visualization.Data
{
    [Serializable]
    public class VignetteParams
    {
        public float Intensity;
    }

    [Serializable]
    public class ColorAdjustmentsParams
    {
        public float Saturation;
    }
}

namespace ElleLia.VF.Visualization.Logic
{
    public interface ICameraSceneManager : ILogicManager<ISceneContainer>
    {
        bool IsSwitchingFocusMode { get; }

        void SwitchFocusMode(VignetteParams p_vignette, ColorAdjustmentsParams p_colorAdjustments, float p_switchTime, object p_requester);
    }

    /// <summary>
    /// Blends the focus-mode effect in or out over the switch time; the renderer is a plain flag.
    /// </summary>
    public class CameraSceneManager : LogicManager<ISceneContainer>, ICameraSceneManager, ITickElement
    {
        private float _switchTimeLeft;

        public CameraSceneManager(ISceneContainer p_container) : base(p_container) { }

        public bool IsSwitchingFocusMode => _switchTimeLeft > 0;
        public bool IsFocusEffectOn { get; private set; }

        public void SwitchFocusMode(VignetteParams p_vignette, ColorAdjustmentsParams p_colorAdjustments, float p_switchTime, object p_requester)
        {
            IsFocusEffectOn = !IsFocusEffectOn;
            _switchTimeLeft = p_switchTime;
        }

        public void TickElement()
        {
            _switchTimeLeft -= Time.deltaTime;
        }
    }
}

namespace ElleLia.VF.Notification.Logic
{
    public class NonRepeatingNotification
    {
        public NonRepeatingNotification(string p_text, Sprite p_icon)
        {
            Text = p_text;
        }

        public string Text { get; }
    }

    public interface INotificationSceneManager : ILogicManager<ISceneContainer>
    {
        void Print(NonRepeatingNotification p_notification);
    }

    public class NotificationSceneManager : LogicManager<ISceneContainer>, INotificationSceneManager
    {
        public NotificationSceneManager(ISceneContainer p_container) : base(p_container) { }

        public void Print(NonRepeatingNotification p_notification)
        {
            Debug.Log($"[Notification] {p_notification.Text}");
        }
    }
}

namespace ElleLia.VF.Movement.Logic
{
    public interface IMovementPlayerManager : ILogicManager<IObjectContainer>
    {
        event Action OnJumped;

        bool IsGrounded { get; }
        bool IsJumping { get; }

        /// <summary>
        /// Stops the player where it stands.
        /// </summary>
        void Reset();
    }

    public class MovementPlayerManager : LogicManager<IObjectContainer>, IMovementPlayerManager
    {
        public event Action OnJumped;

        public MovementPlayerManager(IObjectContainer p_container) : base(p_container) { }

        public bool IsGrounded { get; set; } = true;
        public bool IsJumping { get; set; }
        public Vector3 Velocity { get; set; }

        public void Jump()
        {
            IsJumping = true;
            OnJumped?.Invoke();
        }

        public void Reset()
        {
            Velocity = default;
        }
    }
}

namespace ElleLia.VF.Tutorial.Notes.Logic
{
    /// <summary>
    /// A hint shown to the player until Destroy closes it.
    /// </summary>
    public abstract class TutorialNoteSO : ScriptableObject
    {
        [SerializeField] private string _format;

        protected IInputSceneManager _inputSceneManager;
        private IObjectContainer _playerContainer;

        public string Format => _format;
        public bool IsActive { get; private set; }

        public virtual void Activate(IObjectContainer p_playerContainer)
        {
            _playerContainer = p_playerContainer;
            _inputSceneManager = p_playerContainer.Scene.GetElement<IInputSceneManager>();
            IsActive = true;
        }

        public virtual void Deactivate(IObjectContainer p_playerContainer)
        {
            IsActive = false;
        }

        public void Destroy()
        {
            Deactivate(_playerContainer);
        }

        public virtual string GetDisplayText()
        {
            return Format;
        }
    }
}

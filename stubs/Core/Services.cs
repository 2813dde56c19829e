// Stand-ins for the maker's core services (ElleLia.Core.Statistics, .Animator, .Time, .Management,
// .Detection): statistics, an animation player, the time mode, coroutines and detection, written from
// the module's calls; not the framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Time.Data;
using UnityEngine;

namespace ElleLia.Core.Statistics.Logic
{
    public interface IExhaustibleStatistic
    {
        float Value { get; }

        bool IsValueSufficient(float p_value);
        void RemoveValue(float p_value);
    }

    public class ExhaustibleStatistic : IExhaustibleStatistic
    {
        public ExhaustibleStatistic(uint p_id, float p_value)
        {
            ID = new UintID(p_id);
            Value = p_value;
        }

        public UintID ID { get; }
        public float Value { get; set; }

        public bool IsValueSufficient(float p_value)
        {
            return Value >= p_value;
        }

        public void RemoveValue(float p_value)
        {
            Value = Math.Max(0, Value - p_value);
        }
    }

    public interface IStatisticsObjectManager : ILogicManager<IObjectContainer>
    {
        IExhaustibleStatistic GetExhaustibleStatistic(UintID p_id, bool p_logError);
    }

    public class StatisticsObjectManager : LogicManager<IObjectContainer>, IStatisticsObjectManager
    {
        private readonly ExhaustibleStatistic[] _statistics;

        public StatisticsObjectManager(IObjectContainer p_container, params ExhaustibleStatistic[] p_statistics) : base(p_container)
        {
            _statistics = p_statistics;
        }

        public IExhaustibleStatistic GetExhaustibleStatistic(UintID p_id, bool p_logError)
        {
            ExhaustibleStatistic statistic = _statistics.FirstOrDefault(s => s.ID.Value == p_id.Value);
            if (statistic == null && p_logError)
            {
                Debug.LogError($"No statistic {p_id.Value}");
            }

            return statistic;
        }
    }
}

namespace ElleLia.Core.Animator.Data
{
    /// <summary>
    /// An animation of a given length that raises one named event part way through.
    /// </summary>
    public class AnimationActionSO : ScriptableObject
    {
        [SerializeField] private float _duration = 1;
        [SerializeField] private float _eventTime = 0.5f;
        [SerializeField] private string _eventName = "Interact";

        public float Duration => _duration;
        public float EventTime => _eventTime;
        public string EventName => _eventName;
    }
}

namespace ElleLia.Core.Animator.Logic
{
    public class AnimatorEvents
    {
        public event Action<string> OnAnimationEvent;

        internal void Raise(string p_eventName)
        {
            OnAnimationEvent?.Invoke(p_eventName);
        }
    }

    public class AnimationTask
    {
        private Action _ended;

        public void Ended(Action p_callback)
        {
            _ended += p_callback;
        }

        internal void End()
        {
            _ended?.Invoke();
        }
    }

    public interface IAnimatorObjectManager : ILogicManager<IObjectContainer>
    {
        event Action<AnimationActionSO> OnAnimationEnded;

        AnimatorEvents Events { get; }
        UnityEngine.Animator Animator { get; }

        /// <summary>
        /// Null when there is nothing to play.
        /// </summary>
        AnimationTask Play(AnimationActionSO p_action);
    }

    /// <summary>
    /// Plays one animation at a time over the frames; a Rebind of the animator cancels it.
    /// </summary>
    public class AnimatorObjectManager : LogicManager<IObjectContainer>, IAnimatorObjectManager, ITickElement
    {
        public event Action<AnimationActionSO> OnAnimationEnded;

        private AnimationActionSO _playing;
        private AnimationTask _task;
        private float _time;

        public AnimatorObjectManager(IObjectContainer p_container, UnityEngine.Animator p_animator) : base(p_container)
        {
            Animator = p_animator;
        }

        public AnimatorEvents Events { get; } = new AnimatorEvents();
        public UnityEngine.Animator Animator { get; }

        public AnimationTask Play(AnimationActionSO p_action)
        {
            if (p_action == null)
            {
                return null;
            }

            Animator.Play(p_action.name);
            _playing = p_action;
            _time = 0;
            _task = new AnimationTask();
            return _task;
        }

        public void TickElement()
        {
            if (_playing == null || Animator.State != _playing.name)
            {
                _playing = null;
                return;
            }

            float previousTime = _time;
            _time += UnityEngine.Time.deltaTime;
            if (previousTime < _playing.EventTime && _time >= _playing.EventTime)
            {
                Events.Raise(_playing.EventName);
            }

            if (_time < _playing.Duration)
            {
                return;
            }

            AnimationActionSO ended = _playing;
            _playing = null;
            _task.End();
            OnAnimationEnded?.Invoke(ended);
        }
    }
}

namespace ElleLia.Core.Time.Data
{
    public enum TimeMode
    {
        Play,
        Pause
    }
}

namespace ElleLia.Core.Time.Logic
{
    public interface ITimeProjectManager : ILogicManager<IProjectContainer>
    {
        TimeMode CurrentTimeMode { get; }
    }

    public class TimeProjectManager : LogicManager<IProjectContainer>, ITimeProjectManager
    {
        public TimeProjectManager(IProjectContainer p_container) : base(p_container) { }

        public TimeMode CurrentTimeMode { get; set; }
    }
}

namespace ElleLia.Core.Management.Logic
{
    public interface ICoroutinesProjectManager : ILogicManager<IProjectContainer>
    {
        /// <summary>
        /// Runs the routine to its first yield now, then one step a tick until it ends.
        /// </summary>
        void StartCoroutine(IEnumerator p_routine, object p_owner);
    }

    public class CoroutinesProjectManager : LogicManager<IProjectContainer>, ICoroutinesProjectManager, ITickElement
    {
        private readonly List<IEnumerator> _routines = new List<IEnumerator>();

        public CoroutinesProjectManager(IProjectContainer p_container) : base(p_container) { }

        public void StartCoroutine(IEnumerator p_routine, object p_owner)
        {
            if (p_routine.MoveNext())
            {
                _routines.Add(p_routine);
            }
        }

        public void TickElement()
        {
            _routines.RemoveAll(r => !r.MoveNext());
        }
    }
}

namespace ElleLia.Core.Detection.Data
{
    public interface IDetectable
    {
        Transform DetectableTransform { get; }
    }
}

namespace ElleLia.Core.Detection.Logic
{
    public interface IDetectionSceneManager : ILogicManager<ISceneContainer> { }

    public class DetectionSceneManager : LogicManager<ISceneContainer>, IDetectionSceneManager
    {
        public DetectionSceneManager(ISceneContainer p_container) : base(p_container) { }
    }
}

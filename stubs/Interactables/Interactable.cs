// Stand-in for the game's interactable objects, which live in other modules: an installer, a manager
// that can be used with its definition's inputs, and the interaction it creates. A use is a plain
// piece of work that takes a while and counts the uses. Not the game's code.
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace Stubs.Interactables
{
    public class InteractableInstaller : ObjectContainerInstaller
    {
        [SerializeField] private InteractionDefinitionSO _definition;
        [SerializeField] private bool _isDelayed;
        [SerializeField] private float _workTime = 0.5f;

        public override void Install()
        {
            new InteractableObjectManager(Container, transform, _definition, _isDelayed, _workTime);
        }
    }

    public class InteractableObjectManager : LogicManager<IObjectContainer>, IInteractableObjectManager, ITickElement
    {
        public event Action OnInteractableUpdate;

        private readonly bool _isDelayed;
        private readonly float _workTime;
        private bool _canBeSelected = true;
        private WorkInteraction _interaction;
        private bool _isAssigned;

        public InteractableObjectManager(IObjectContainer p_container, Transform p_transform, InteractionDefinitionSO p_definition, bool p_isDelayed, float p_workTime) : base(p_container)
        {
            DetectableTransform = p_transform;
            InteractionDefinition = p_definition;
            _isDelayed = p_isDelayed;
            _workTime = p_workTime;
        }

        public string InteractableName => DetectableTransform.gameObject.name;
        public InteractionDefinitionSO InteractionDefinition { get; }
        public Transform DetectableTransform { get; }
        public int UseCount { get; private set; }

        public bool CanBeSelected
        {
            get => _canBeSelected;
            set
            {
                _canBeSelected = value;
                OnInteractableUpdate?.Invoke();
            }
        }

        /// <summary>
        /// One use at a time; a delayed use is released by the next tick.
        /// </summary>
        public bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction p_interaction)
        {
            p_interaction = null;
            if (_interaction != null)
            {
                return false;
            }

            _interaction = new WorkInteraction(p_instigator, this, _workTime) { IsDelayed = _isDelayed };
            p_interaction = _interaction;
            return true;
        }

        public void AssignToInteraction()
        {
            _isAssigned = true;
        }

        public void TickElement()
        {
            if (_interaction == null)
            {
                return;
            }

            if (_interaction.IsDelayed)
            {
                _interaction.IsDelayed = false;
                return;
            }

            if (!_isAssigned || !_interaction.Work())
            {
                return;
            }

            WorkInteraction finished = _interaction;
            _interaction = null;
            _isAssigned = false;
            UseCount++;
            OnInteractableUpdate?.Invoke();
            finished.FinishInteraction();
        }
    }

    public class WorkInteraction : Interaction
    {
        private float _workLeft;

        public WorkInteraction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable, float p_workTime) : base(p_instigator, p_interactable)
        {
            _workLeft = p_workTime;
        }

        /// <summary>
        /// Works for one frame; true once the work is done.
        /// </summary>
        public bool Work()
        {
            _workLeft -= Time.deltaTime;
            return _workLeft <= 0;
        }
    }
}

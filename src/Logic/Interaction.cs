/*
 * Holds one interaction between an instigating manager and an interactable, and fires its start
 * and finish callbacks. Each event is cleared right after it is invoked, so every subscriber runs
 * at most once per subscription, and handlers must be attached again for a later start.
 */
using System;

namespace ElleLia.VF.Interaction.Logic
{
    public abstract class Interaction
    {
        public event Action OnStartInteraction;
        public event Action OnFinishInteraction;
        
        public IInteractionObjectManager Instigator;
        public IInteractableObjectManager Interactable;
        public bool IsDelayed;

        protected Interaction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable)
        {
            Instigator = p_instigator;
            Interactable = p_interactable;
        }

        public void StartInteraction()
        {
            OnStartInteraction?.Invoke();
            OnStartInteraction = null;
        }
        public void FinishInteraction()
        {
            OnFinishInteraction?.Invoke();
            OnFinishInteraction = null;
        }
    }
}

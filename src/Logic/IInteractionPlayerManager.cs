/*
 * Player-side extension of the interaction contract. It adds the current selection, raycast hit
 * and input, hold and animation state, and a command index. It also adds selection events and veto
 * hooks for starting an interaction or showing a given definition.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Helpers;
using ElleLia.VF.Interaction.Data;
using System;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    public interface IInteractionPlayerManager : IInteractionObjectManager, IInitializeElement, IDisposeElement, ITickElement
    { 
        IInteractableObjectManager SelectedInteractable { get; }

        RaycastHit CurrentHit { get; }
        InteractionInput CurrentInput { get; }


        bool IsHolding { get; }  
        bool IsInAnimation { get; }
        int CommandIndex { get; }


        event Action<IInteractableObjectManager, RaycastHit> OnSelectInteractable;
        event Action OnUnselectInteractable;

        event BoolDelegate OnCanStartInteraction;
        event BoolDelegate<InteractionDefinitionSO> OnCanShowInteraction;
    }
}

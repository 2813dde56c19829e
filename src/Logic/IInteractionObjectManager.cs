/*
 * Contract for anything that performs interactions. It exposes the current interaction, start and
 * finish events carrying the target and hit, and a veto delegate. It can also block or unblock
 * sets of interaction definitions.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Interaction.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    public interface IInteractionObjectManager : ILogicManager<IObjectContainer>
    { 
        BoolDelegate CanInteract { get; set; }

        Interaction CurrentInteraction { get; }
        bool FromAnimationEvent { get; }


        event Action<IInteractableObjectManager, RaycastHit> OnStartInteraction;
        event Action<IInteractableObjectManager, RaycastHit> OnFinishInteraction;




        /// <summary>
        /// Blocks are tied to a blocker object, which UnlockInteractions takes back to lift them.
        /// </summary>
        void BlockInteractions(InteractionDefinitionSO[] p_definitions, InteractionBlockerData p_data);
        void UnlockInteractions(InteractionDefinitionSO[] p_definitions, object p_blocker);
    }
}

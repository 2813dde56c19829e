/*
 * Contract for an object the player can interact with. It can be detected and exposes a display
 * name, whether it can be selected, and its interaction definition. It raises an update event and
 * can try to build an Interaction from an instigator and a raycast hit.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.VF.Interaction.Data;
using System;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    public interface IInteractableObjectManager : ILogicManager<IObjectContainer>, IDetectable
    {
        event Action OnInteractableUpdate;

        string InteractableName { get; }
        bool CanBeSelected { get; }
        InteractionDefinitionSO InteractionDefinition { get; }


        bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction p_interaction);
        void AssignToInteraction();
    } 
}

/*
 * Contract for a UI piece tied to one kind of interaction through a panel index and a definition
 * ID. Initialize gives it its UI element and scene, Setup fills it for a given interactable and
 * hit, and Disable turns it off.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace ElleLia.VF.Interaction.Presentation
{
    public interface IInteractionSubcontroller 
    { 
        uint InteractionUIPanelIndex { get; }
        uint InteractionDefinitionID { get; }

        void Initialize(UiElement p_uiElement, ISceneContainer p_container);
        void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit);
        void Disable();
    }
}

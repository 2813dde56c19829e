using System.Collections.Generic;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace ElleLia.VF.Interaction.Presentation
{
    /// <summary>
    /// Interaction prompt: shows the panel of the selected interactable's subcontroller and follows
    /// the player's selection and interactions.
    /// </summary>
    public partial class InteractionUIController
    {
        /// <summary>
        /// Reported by UnavailableInteractionSubcontroller; no real definition uses it.
        /// </summary>
        public const uint UNAVAILABLE_INTERACTION_ID = uint.MaxValue;

        private readonly Dictionary<uint, IInteractionSubcontroller> _interactionSubcontrollers = new Dictionary<uint, IInteractionSubcontroller>();
        /// <summary>
        /// The panel's child elements, in order; a subcontroller's panel index points into it.
        /// </summary>
        private readonly List<UiElement> _interactionElements = new List<UiElement>();

        private IInteractableObjectManager _interactable;
        private RaycastHit _raycastHit;
        private IInteractionSubcontroller _lastController;

        public InteractionUIController(ref PanelControllerBaseData p_baseData) : base(ref p_baseData)
        {
            for (int i = 0; i < p_baseData.Panel.Transform.childCount; i++)
            {
                UiElement element = p_baseData.Panel.Transform.GetChild(i).GetComponent<UiElement>();
                if (element != null)
                {
                    _interactionElements.Add(element);
                }
            }

            IInteractionPlayerManager playerManager = p_baseData.PlayerContainer.GetElement<IInteractionPlayerManager>();
            playerManager.OnSelectInteractable += HandleSelect;
            playerManager.OnUnselectInteractable += HandleUnselect;
            playerManager.OnStartInteraction += HandleInteractionStart;
            playerManager.OnFinishInteraction += HandleInteractionFinish;
        }
    }
}

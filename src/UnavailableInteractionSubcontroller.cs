/*
 * Fills the unavailable-interaction UI. Initialize fetches two text references by name, and Setup
 * shows either the definition's custom localized message or the default text, never both.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using TMPro;
using UnityEngine;

namespace ElleLia.VF.Interaction
{
    public class UnavailableInteractionSubcontroller : IInteractionSubcontroller
    {
        private TextMeshProUGUI _notAvailableText;
        private TextMeshProUGUI _customNotAvailableText;

        public uint InteractionUIPanelIndex => 8;
        public uint InteractionDefinitionID => InteractionUIController.UNAVAILABLE_INTERACTION_ID;

        public void Initialize(UiElement p_uiElement, ISceneContainer p_container)
        {
            _notAvailableText = p_uiElement.GetReference<TextMeshProUGUI>("Not Available Text");
            _customNotAvailableText = p_uiElement.GetReference<TextMeshProUGUI>("Custom Not Available Text");
        }

        public void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            // An empty UnavailabilityLocalizedText falls back to the default text, which is shown
            // as it is, without setting its content.
            var hasCustomMessage = !p_interactable.InteractionDefinition.UnavailabilityLocalizedText.IsEmpty;
            _customNotAvailableText.gameObject.SetActive(hasCustomMessage);
            _notAvailableText.gameObject.SetActive(!hasCustomMessage);

            if (hasCustomMessage) _customNotAvailableText.SetText(p_interactable.InteractionDefinition.UnavailabilityLocalizedText.GetLocalizedString());
        }

        /// <summary>
        /// Nothing is released here, and both texts keep their last active state.
        /// </summary>
        public void Disable() { }
    }
}

// Stand-in for the game's prompt of its interactable objects: the interactable's name and its key, on
// panel 0. Not the game's code.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using TMPro;
using UnityEngine;

namespace Stubs.Interactables
{
    public class InteractableSubcontroller : IInteractionSubcontroller
    {
        /// <summary>
        /// The ElementID of the definitions that this prompt shows.
        /// </summary>
        public const uint DEFINITION_ID = 1;

        private TextMeshProUGUI _text;
        private IInteractionSceneManager _sceneManager;

        public uint InteractionUIPanelIndex => 0;
        public uint InteractionDefinitionID => DEFINITION_ID;

        public void Initialize(UiElement p_uiElement, ISceneContainer p_container)
        {
            _text = p_uiElement.GetReference<TextMeshProUGUI>("Prompt Text");
            _sceneManager = p_container.GetElement<IInteractionSceneManager>();
        }

        public void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            _text.SetText($"[{_sceneManager.GetInputBindingString(p_interactable.InteractionDefinition.Input)}] {p_interactable.InteractableName}");
        }

        public void Disable()
        {
            _text.SetText(string.Empty);
        }
    }
}

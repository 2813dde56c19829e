/*
 * Shows the interaction panel and picks one subcontroller to drive it, based on the selected
 * interactable's definition. OnStart finds every concrete IInteractionSubcontroller type by
 * reflection, creates one of each and keys it by its definition ID. Selecting shows the panel and
 * unselecting hides it. Starting an interaction subscribes UpdatePanel to the interactable's
 * updates, and finishing refreshes once more and then unsubscribes.
 */
using ElleLia.Core.UI.Logic;
using System;
using ElleLia.VF.Interaction.Logic;
using System.Reflection;
using System.Linq;
using UnityEngine;
namespace ElleLia.VF.Interaction.Presentation
{
    public partial class InteractionUIController : PanelController
    {
        public override void OnStart()
        {
            base.OnStart();
            Type[] types = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(s => s.GetTypes())
                .Where(p => typeof(IInteractionSubcontroller).IsAssignableFrom(p) && !p.IsInterface && !p.IsAbstract)
                .ToArray();
            foreach(var type in types)
            {
                // Activator.CreateInstance needs a public parameterless constructor on each
                // discovered type.
                var controller = (IInteractionSubcontroller)Activator.CreateInstance(type);
                _interactionSubcontrollers.Add(controller.InteractionDefinitionID, controller);
                // Each subcontroller is bound to the UI element at its own panel index.
                controller.Initialize(_interactionElements[(int)controller.InteractionUIPanelIndex], SceneContainer);
            }
        }
        private void HandleSelect(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            ShowHidePanel(true, true);
            _interactable = p_interactable;
            _raycastHit = p_hit;
            UpdatePanel();
        }
        private void HandleUnselect()
        {
            _lastController?.Disable();
            _lastController = null;
            ShowHidePanel(false, true);
        }
        private void HandleInteractionStart(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            _interactable = p_interactable;
            _raycastHit = p_hit;
            // Removing before adding keeps a single subscription if start fires twice for the same
            // interactable.
            _interactable.OnInteractableUpdate -= UpdatePanel;
            _interactable.OnInteractableUpdate += UpdatePanel;
            UpdatePanel();
        }
        private void HandleInteractionFinish(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            // The refresh below disables the shown subcontroller only if the finished state maps
            // to another one.
            UpdatePanel();
            _interactable.OnInteractableUpdate -= UpdatePanel;
            _interactable = null;
        }
        private void UpdatePanel()
        {
            // After HandleInteractionFinish clears the interactable, any further refresh does
            // nothing.
            if (_interactable == null)
            {
                return;
            }
            IInteractionSubcontroller controller;
            if (_interactable.InteractionDefinition.InteractionAvailable)
            {
                // Available interactions are looked up by the definition's ElementID, and
                // unavailable ones share one fallback subcontroller.
                controller = _interactionSubcontrollers[_interactable.InteractionDefinition.ElementID.Value];
            }
            else 
            {
                controller = _interactionSubcontrollers[UNAVAILABLE_INTERACTION_ID];
            }
            // Disable runs only when the subcontroller changes, so refreshing the same one just
            // calls Setup again.
            if (_lastController != null && _lastController != controller)
            {
                _lastController.Disable();
            }
            _lastController = controller;
            SetInteractionPanel(_lastController.InteractionUIPanelIndex);
            _lastController.Setup(_interactable, _raycastHit);
        }
        private void SetInteractionPanel(uint p_index)
        {
            HideAll();
            // With three elements, index 3 leaves everything hidden.
            if (p_index >= _interactionElements.Count)
            {
                return;
            }
            _interactionElements[(int)p_index].Transform.gameObject.SetActive(true);
        }
        private void HideAll()
        {
            foreach (var element in _interactionElements)
            {
                element.Transform.gameObject.SetActive(false);
            }
        }
    }
}

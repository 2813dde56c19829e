/*
 * Tutorial note that removes itself the first time the player starts any interaction. Activate
 * fetches the player's interaction manager and subscribes to OnStartInteraction. Deactivate
 * unsubscribes and relies on the reference Activate set.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Interaction Tutorial Note", fileName = "Interaction_Tutorial_Note")]
    public class InteractionTutorialNoteSO : TutorialNoteSO
    {
        private IInteractionPlayerManager _interactionManager;

        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);

            _interactionManager = p_playerContainer.GetElement<IInteractionPlayerManager>();
            _interactionManager.OnStartInteraction += InteractionStartedHandler;
        }

        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);

            _interactionManager.OnStartInteraction -= InteractionStartedHandler;
        }

        /// <summary>
        /// The target and hit are unused; any started interaction destroys the note.
        /// </summary>
        private void InteractionStartedHandler(IInteractableObjectManager p_interactableManager, RaycastHit p_raycastHit)
        {
            Destroy();
        }
    }
}

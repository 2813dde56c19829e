/*
 * Scriptable asset, created from the UI/Gameplay/Interaction menu, whose CreatePanelController
 * builds an InteractionUIController from the given base data.
 */
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using UnityEngine;

namespace ElleLia.VF.Interaction.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Interaction/Interaction UI Controller Scheme")]
    public class InteractionUIControllerSchemeSO : PanelControllerSchemeSO
    {
        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData)
        {
            return new InteractionUIController(ref p_baseData);
        }
    }
}

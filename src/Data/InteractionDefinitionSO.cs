/*
 * Lists the input kinds an interaction can use. Defines an asset describing one interaction: its
 * inputs, per-index localized prompts, availability, priority and behaviour flags.
 * GetInteractionText picks the prompt by index and substitutes the unavailability text while the
 * interaction is marked unavailable.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Interaction.Data
{
    public enum InteractionInput
    { 
        /// <summary>
        /// NONE is the enum default and is what Input reports for an empty Inputs array.
        /// </summary>
        NONE = 0, 
        Normal, 
        HoldNormal, 
        Alternative,
        HoldAlternative, 
        ToolInHand, 
        HoldToolInHand 
    }


    [CreateAssetMenu(menuName = "Definitions/Interaction/Interaction Definition")]
    public class InteractionDefinitionSO : DatabaseElementSO
    { 
        [field:SerializeField] public InteractionInput[] Inputs { get; private set; }
        [SerializeField] private LocalizedString[] _interactionLocalizedTexts;

        [field:SerializeField] public bool InteractionAvailable { get; private set; } = true;

        [field: SerializeField] public bool ResetMovement { get; private set; }

        [field: SerializeField] public int Priority { get; private set; }

        [field: SerializeField] public LocalizedString UnavailabilityLocalizedText { get; private set; }


        [field: SerializeField] public bool Repeatable { get; private set; }

        [field: SerializeField] public bool AutoUnselect { get; private set; }


        /// <summary>
        /// Exposes only the first configured input; for example, Inputs {HoldNormal, Alternative}
        /// gives HoldNormal.
        /// </summary>
        public InteractionInput Input => Inputs.Length == 0 ? InteractionInput.NONE : Inputs[0];

        public string GetInteractionText(int p_index)
        {
            // The range check runs before the availability check, so a bad index yields an empty
            // string even for an unavailable interaction.
            if (p_index < 0 || p_index >= _interactionLocalizedTexts.Length)
            {
                return "";
            }

            if (InteractionAvailable == false)
            {
                return UnavailabilityLocalizedText.GetLocalizedString();
            }

            return _interactionLocalizedTexts[p_index].GetLocalizedString();
        }

        /// <summary>
        /// Underscores become spaces and "Scheme" and "Definition" are removed; for example,
        /// "Door_Open_Definition" becomes "Door Open " with its trailing space kept.
        /// </summary>
        public override string ElementName => base.name.Replace("_", " ").Replace("Scheme", string.Empty).Replace("Definition", string.Empty);
    }
}

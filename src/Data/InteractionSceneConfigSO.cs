/*
 * Scene-wide interaction settings asset. Fixed layer indices and names are constants. The asset
 * also holds inspector-tuned layer indices and layer masks, focus-mode stamina costs and
 * post-processing parameters, plus an animation action. Values are read only through getter
 * properties, and the class exposes no setters.
 */
using UnityEngine;
using ElleLia.Core.Animator.Data;
using ElleLia.VF.Visualization.Data;

namespace ElleLia.VF.Interaction.Data
{
    [CreateAssetMenu(menuName = "Configs/Interaction/Interaction Scene Config")]
    public class InteractionSceneConfigSO : ScriptableObject
    {
        /// <summary>
        /// The ID and name constants of each pair must refer to the same Unity layer.
        /// </summary>
        public const int INTERACTION_LAYER_ID = 7;
        public const string INTERACTION_LAYER_NAME = "Interaction";

        public const int INTERACTION_SMALL_LAYER_ID = 18;
        public const string INTERACTION_SMALL_LAYER_NAME = "Interaction Small";

        public const int IGNORE_RAYCAST_LAYER_ID = 2;
        public const string IGNORE_RAYCAST_NAME = "Ignore Raycast";

        public const int INTERACTION_INACTIVE_LAYER_ID = 29;
        public const string INTERACTION_INACTIVE_NAME = "Interaction_Inactive";


        /// <summary>
        /// Although named "Mask", these three fields hold a single layer index from 0 to 31, not a
        /// bit mask.
        /// </summary>
        [SerializeField, Range(0, 31)] private int _interactionLayerMask = INTERACTION_LAYER_ID;
        [SerializeField, Range(0, 31)] private int _interactionGhostLayerMask = 11;
        [SerializeField, Range(0, 31)] private int _selectionLayerMask = 6;

        /// <summary>
        /// FocusModePlayerManager passes this value to the camera manager as the focus-mode switch
        /// duration.
        /// </summary>
        [SerializeField, Range(0.1f, 2)] private float _inspectorModeSwitchTime = 1;
        /// <summary>
        /// Unlike the int fields above, the LayerMask fields are bit masks chosen in the inspector.
        /// </summary>
        [SerializeField] private LayerMask _interactionLayers;
        /// <summary>
        /// Stamina drained per second while focus mode is on.
        /// </summary>
        [SerializeField, Range(0, 5)] private float _focusModeStaminaCostPerSec = 2;
        /// <summary>
        /// Stamina needed only to turn focus mode on. It is not checked while staying on.
        /// </summary>
        [SerializeField, Range(1, 25)] private float _focusModeMinStaminaRequired = 10;

        [SerializeField] private LayerMask _interactionIgnoreLayers;
        [SerializeField] private VignetteParams _focusModeVignetteParams;
        [SerializeField] private ColorAdjustmentsParams _focusModeColorAdjustmentsParams;

        [SerializeField] private AnimationActionSO _interactionAnimDefinition;

        public LayerMask InteractionLayers => _interactionLayers;

        public LayerMask InteractionIgnoreLayers => _interactionIgnoreLayers;

        public int InteractionLayerMask => _interactionLayerMask;

        public int InteractionGhostLayerMask => _interactionGhostLayerMask;

        public int SelectionLayerMask => _selectionLayerMask;

        public float InspectorModeSwitchTime => _inspectorModeSwitchTime;

        public float FocusModeStaminaCostPerSec => _focusModeStaminaCostPerSec;

        public float FocusModeMinStaminaRequired => _focusModeMinStaminaRequired;

        public VignetteParams FocusModeVignetteParams => _focusModeVignetteParams;

        public ColorAdjustmentsParams FocusModeColorAdjustmentsParams => _focusModeColorAdjustmentsParams;

        public AnimationActionSO InteractionAnimDefinition => _interactionAnimDefinition;
    }
}

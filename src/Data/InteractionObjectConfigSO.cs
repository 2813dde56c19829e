/*
 * Holds a per-object raycast range, limited in the inspector to 0.1–3 and defaulting to 2.
 */
using UnityEngine;

namespace ElleLia.VF.Interaction.Data
{
    [CreateAssetMenu(menuName = "Configs/Interaction/Interaction Object Config")]
    public class InteractionObjectConfigSO : ScriptableObject
    {
        [SerializeField, Range(0.1f, 3)] private float _raycastRange = 2;

        public float RaycastRange => _raycastRange;
    }
}

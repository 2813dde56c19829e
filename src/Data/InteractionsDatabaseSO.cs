/*
 * Database asset listing interaction definition assets, with the element array serialized through
 * the property's backing field.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Data
{
    [CreateAssetMenu(menuName = "Databases/Interaction/Interaction Definitions Database")]
    public class InteractionsDatabaseSO : DatabaseSO<InteractionDefinitionSO>
    {
        [field: SerializeField] public override InteractionDefinitionSO[] Elements { get; set; }
    }
}

/*
 * Creates an InteractionPlayerManager for this installer's container, using the serialized
 * interaction config, when Install is called.
 */
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    public class InteractionPlayerInstaller : ObjectContainerInstaller
    {
        [SerializeField] private InteractionObjectConfigSO _config;
        public override void Install()
        {
            new InteractionPlayerManager(Container, _config);
        }
    }
}

/*
 * Scene-level interaction service that exposes the shared config and turns each interaction input
 * kind into its input controller or displayable binding text.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Interaction.Data;

namespace ElleLia.VF.Interaction.Logic
{
    public interface IInteractionSceneManager : ILogicManager<ISceneContainer>, IInitializeElement
    {
        InteractionSceneConfigSO Config { get; }

        InputController GetInputController(InteractionInput p_input);
        string GetInputBindingString(InteractionInput p_input);
    }
}

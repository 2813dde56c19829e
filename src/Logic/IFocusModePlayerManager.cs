/*
 * Contract for the player's focus mode: a change event, a veto hook, a way to force it off, and
 * the initialize, tick and dispose lifecycle.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;

namespace ElleLia.VF.Interaction.Logic
{
    public interface IFocusModePlayerManager : ILogicManager<IObjectContainer>, ITickElement, IInitializeElement, IDisposeElement
    {
        event Action<bool> OnFocusModeChanged;
        event BoolDelegate CanUseFocusMode;

        void DisableFocus();
    }
}

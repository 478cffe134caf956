/*
 * Gives scripts the overlay's active state, an Activate call and a stream of preview key-down
 * events.
 */
using System;
using System.Windows.Input;
using LorraLia.Scripting.Api;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    public interface IWebUIOverlayScriptingApi : IScriptingApi
    {
        bool IsActive { get; }

        bool Activate();

        IObservable<KeyEventArgs> WhenPreviewKeyDown { get; }
    }
}

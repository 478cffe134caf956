/*
 * Keeps an activation flag for a hotkey listener and exposes it through a read-only public
 * Activated property.
 */
using System.Reactive.Joins;
using System.Reactive.Linq;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.Wpf.Services;

namespace TordaLor.UI;

internal sealed class HotkeyActivator : SharedResourceBase, IHotkeyListener
{
    private readonly bool hold;
    private bool activated;
        
    private IFluentLog Log { get; }

    public bool Activated
    {
        get => activated;
        // Only this class can change the flag, and every change goes through RaiseAndSetIfChanged
        // rather than a direct field write.
        private set => RaiseAndSetIfChanged(ref activated, value);
    }
}

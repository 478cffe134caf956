/*
 * Exposes a read-only Activated flag for bindings; change notifications come from the shared base
 * class.
 */
namespace TordaLor.UI;

using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Services;
using PropertyBinder;
using ReactiveUI;
using TordaLor.Scaffolding.WPF;

internal sealed class ActivationHotkeyListener : SharedResourceBase, IHotkeyListener
{
    private readonly bool IsMouseEnabled;
    private readonly IFluentLog Log;

    private bool activated;

    public bool Activated
    {
        get => activated;
        private set
        {
            // Skipping equal values stops repeated sets from raising redundant change
            // notifications to bound listeners.
            if (activated == value)
            {
                return;
            }

            activated = value;
            RaisePropertyChanged(nameof(Activated));
        }
    }
}

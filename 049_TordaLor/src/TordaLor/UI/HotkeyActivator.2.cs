/*
 * Keeps a change-notifying Activated flag, writable only inside the class, plus a fixed rollback
 * value and a log.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using PropertyBinder;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Services;
using ReactiveUI;

namespace TordaLor.UI
{
    internal sealed class HotkeyActivator : SharedResourceBase, IHotkeyListener, IDisposableReactiveObject
    {
        private readonly bool rollbackTargetValue;
        private bool activated;

        public bool Activated
        {
            get => activated;
            // Notifies subscribers only when the value actually changes; setting the same value
            // again raises nothing.
            private set => RaiseAndSetIfChanged(ref activated, value);
        }
        
        private IFluentLog Log { get; }
    }
}

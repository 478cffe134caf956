/*
 * Holds an on/off activation flag for a hotkey listener, exposing it as a property that callers
 * can only read.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using MahApps.Metro.Controls.Dialogs;
using TordaLor.Extensions;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Prism.Commands;
using Prism.Mvvm;
using Unity;

namespace TordaLor.UI
{
    internal sealed class HotkeyActivator : SharedResourceBase, IHotkeyListener
    {
        /// <summary>
        /// Readonly, so it can be assigned only during construction.
        /// </summary>
        private readonly bool initialState;
        private bool activated;
        private readonly IFluentLog Log;

        public bool Activated {
            get => activated;
            // Private, so only code inside this class can change the flag.
            private set {
                // The assignment goes through the base class helper rather than writing the field
                // directly.
                RaiseAndSetIfChanged(ref activated, value);
            }
        }
    }
}

/*
 * Holds a fixed tracker-enabled flag and an Activated state, with a nested context that pairs the
 * owner with an IHotkeyTracker to copy that flag onto the tracker and to update Activated, logging
 * each step through the owner's log.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI
{
    internal sealed class HotkeyActivator : SharedResourceBase, IHotkeyListener
    {
        private readonly bool trackerEnabled;
        private bool activated;

        private readonly IFluentLog log;
        private IFluentLog Log => log;

        public bool Activated
        {
            get => activated;
            // Writes go through the base class's RaiseAndSetIfChanged, and only the nested context
            // sets this value.
            private set => RaiseAndSetIfChanged(ref activated, value);
        }

        /// <summary>
        /// Set Owner and Tracker before calling either method, because both methods use them
        /// without null checks.
        /// </summary>
        private sealed class ActivationContext
        {
            public HotkeyActivator Owner;
            public IHotkeyTracker Tracker;

            internal void ApplyActivation(bool isActive)
            {
                Owner.Log.Debug(StringTable.GetString(24129));
                Owner.Activated = NumberTable.GetInt(4) != 0;
            }

            internal void SyncTrackerEnabled()
            {
                Owner.Log.Debug(StringTable.GetString(24156));
                // The tracker is written only when its value differs: a disabled tracker with
                // trackerEnabled true gets IsEnabled set to true, while a matching one is only
                // logged.
                if (Tracker.IsEnabled != Owner.trackerEnabled)
                {
                    Owner.Log.Debug(string.Format(StringTable.GetString(24107), Owner.trackerEnabled));
                    Tracker.IsEnabled = Owner.trackerEnabled;
                }
                else
                {
                    Owner.Log.Debug(string.Format(StringTable.GetString(24086), Owner.trackerEnabled));
                }
                Owner.Log.Debug(StringTable.GetString(24156));
            }
        }
    }
}

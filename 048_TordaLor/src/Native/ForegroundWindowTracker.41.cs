/*
 * Holds the current foreground window handle as a ReactiveUI property and raises a change
 * notification only when the private setter assigns a different handle.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using DynamicData;
using Microsoft.Win32.SafeHandles;
using PInvoke;
using TordaLor.Bindings;
using TordaLor.Converters;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.UI;
using TordaLor.Native;
using PropertyBinder;
using ReactiveUI;
using Unity;
using HWND = System.IntPtr;
using Vk = System.Windows.Input.Key;
using Win = System.Windows.Window;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForegroundWindowVerificationDelay = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static object.Equals treats two nulls as equal and otherwise uses the handle's own
            // Equals, so assigning an equal handle raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            // Raised after the field is stored, so handlers that read ForegroundWindow see the new
            // handle.
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}

/*
 * Implements a window-tracker matcher that accepts a window only when IsOwnWindow reports it as
 * its own and its extended styles include the layered flag.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;
using WindowsHookEx = WindowsHook.WindowsHookEx;
using static TordaLor.Native.OsHelper;
using TordaLor.WinApi;
using Unity;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // The && short-circuits, so extended styles are read only for own windows; HasFlag tests
        // just the WS_EX_LAYERED bit, so other extended bits set with it don't change the result.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}

/*
 * Three window matchers decide which windows a tracker accepts: windows for which IsOwnWindow
 * holds, only those that also carry the layered extended style, or every window.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

#nullable enable
namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return window.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // Both tests must hold; HasFlag checks just the WS_EX_LAYERED bit, so any other extended
        // styles do not matter.
        return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}

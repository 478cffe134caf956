/*
 * Three window-tracker matchers each accept a handle or reject it: one accepts windows reported as
 * own, one additionally requires the layered extended style, and one accepts every handle.
 */
using System.Windows;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch([NotNull] IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch([NotNull] IWindowHandle windowHandle)
    {
        var isOwnWindow = windowHandle.IsOwnWindow();
        // Ownership is tested first, so extended styles are only read for own windows.
        if (isOwnWindow is false)
        {
            return false;
        }

        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch([NotNull] IWindowHandle windowHandle)
    {
        // Accepts every handle without inspecting it.
        return true;
    }
}

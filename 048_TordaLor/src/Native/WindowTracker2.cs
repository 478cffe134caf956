/*
 * One matcher accepts handles that pass IsOwnWindow and also carry WS_EX_LAYERED; the other
 * accepts every handle.
 */
using System.Security.AccessControl;
using DynamicData;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnAndLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Because && short-circuits, WindowStylesEx is read only after IsOwnWindow returns true.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}

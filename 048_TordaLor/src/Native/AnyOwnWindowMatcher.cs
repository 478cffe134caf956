/*
 * Window tracker filter that accepts a handle exactly when its IsOwnWindow check returns true.
 */
using TordaLor.Scaffolding;
using PInvoke;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class AnyOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return handle.IsOwnWindow();
    }
}

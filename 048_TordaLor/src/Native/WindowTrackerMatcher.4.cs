/*
 * Three window matchers: one accepts windows for which IsOwnWindow holds, one further requires the
 * layered extended style, and one accepts every handle.
 */
using PInvoke;
using TordaLor.Native.External;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

sealed internal class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

sealed internal class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Ownership is checked first, so extended styles are read only for own windows.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }

        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

sealed internal class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Accepts every handle without inspecting it.
        return true;
    }
}

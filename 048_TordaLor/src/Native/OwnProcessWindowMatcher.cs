/*
 * Three window filters behind one matcher interface: windows of this process, windows of this
 * process that also carry the layered extended style, or every window with no check.
 */
#region

using TordaLor.Scaffolding;

#endregion

namespace TordaLor.Native
{
    internal sealed class OwnProcessWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow();
        }
    }

    internal sealed class OwnProcessLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Both tests must pass, so a layered window from another process fails.
            return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }

    internal sealed class AnyProcessWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Returns true for any handle without inspecting it.
            return true;
        }
    }
}

#nullable enable
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return windowHandle.IsOwnWindow();
        }
    }

    internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // Both conditions must hold; the short-circuit skips reading extended styles for
            // windows this application does not own, and an owned window without WS_EX_LAYERED
            // is rejected.
            return windowHandle.IsOwnWindow() &&
                   windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }

    internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // The handle is never inspected, so every window matches.
            return true;
        }
    }
}

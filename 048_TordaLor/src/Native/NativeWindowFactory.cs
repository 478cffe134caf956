/*
 * Three IWindowTrackerMatcher predicates choose which window handles a tracker accepts: the
 * process's own windows, own windows with the extended layered style, or every window.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow();
        }
    }

    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(
          IWindowHandle window)
        {
            // The && short-circuits, so WindowStylesEx is read only for own windows.
            return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }

    internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Accepts every handle, including foreign windows.
            return true;
        }
    }
}

/*
 * Three IWindowTrackerMatcher filters decide which window handles are accepted: those passing
 * IsOwnWindow, those also carrying the layered extended style, or every handle.
 */
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return windowHandle.IsOwnWindow();
        }
    }
    
    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // Ownership is checked first, so extended styles are read only for own windows.
            if (!windowHandle.IsOwnWindow())
            {
                return false;
            }
            
            // HasFlag ignores other style bits.
            return windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }
    
    internal sealed class AlwaysMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return true;
        }
    }
}

/*
 * Three window-tracker filters: the first accepts windows reported as this process's own, the
 * second also requires the layered extended style, and the third accepts every handle.
 */
using PInvoke;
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
            // Foreign windows are rejected before their extended styles are read.
            if (windowHandle.IsOwnWindow() != true)
            {
                return false;
            }
            // HasFlag passes whenever the layered bit is set, whatever other extended style bits
            // are present.
            return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
    
    
    internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return true;
        }
    }
}

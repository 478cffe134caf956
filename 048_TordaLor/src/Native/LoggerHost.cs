using TordaLor.Scaffolding;
using PInvoke;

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
            if (!windowHandle.IsOwnWindow())
            {
                return false;
            }

            return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}

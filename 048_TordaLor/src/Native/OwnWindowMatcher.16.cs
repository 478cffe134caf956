/*
 * Accepts exactly the handles for which IsOwnWindow returns true, with no style or other filter.
 */
using TordaLor.Scaffolding;

using PInvoke;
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
}

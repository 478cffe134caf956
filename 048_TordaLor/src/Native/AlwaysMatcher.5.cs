/*
 * Accepts any window handle, returning true without inspecting it.
 */
using PInvoke;

namespace TordaLor.Native
{
    internal sealed class AlwaysMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return true;
        }
    }
}

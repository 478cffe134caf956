/*
 * Accepts every window handle, so no window is ever filtered out.
 */
namespace TordaLor.Native
{
    internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return true;
        }
    }
}

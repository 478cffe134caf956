/*
 * Matcher that accepts every window handle, whatever its properties are.
 */
namespace TordaLor.Native
{
    internal sealed class MatchAllWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return true;
        }
    }
}

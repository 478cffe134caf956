/*
 * Window matcher that accepts every handle, so nothing is filtered out.
 */
namespace TordaLor.Native
{
    internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return true;
        }
    }
}

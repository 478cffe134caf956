/*
 * Window tracker matcher that accepts every window handle, whatever its properties.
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

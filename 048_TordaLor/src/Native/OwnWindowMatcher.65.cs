/*
 * Matcher that accepts a handle exactly when IsOwnWindow returns true, without checking any window
 * styles.
 */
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
}

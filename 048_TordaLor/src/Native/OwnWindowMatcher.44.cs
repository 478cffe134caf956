/*
 * Matcher that accepts a window exactly when IsOwnWindow returns true.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow();
        }
    }
}

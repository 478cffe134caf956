/*
 * Matcher that accepts every window handle passed to it, filtering nothing out.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle ptr)
        {
            return true;
        }
    }
}

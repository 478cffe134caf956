/*
 * Accepts every window handle passed to IsMatch, returning true without inspecting it.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class MatchAllWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return true;
        }
    }
}

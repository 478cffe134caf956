/*
 * Window tracker matcher that accepts a handle only when IsOwnWindow returns true for it.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class FindOwnWindow1 : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow();
        }
    }
}

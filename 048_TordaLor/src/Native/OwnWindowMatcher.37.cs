/*
 * Window tracker matcher that accepts a handle exactly when its IsOwnWindow check returns true,
 * ignoring window styles.
 */
using JetBrains.Annotations;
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

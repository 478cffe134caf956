/*
 * Decides whether a window should be tracked by testing its title against an injected string
 * matcher.
 */
using JetBrains.Annotations;
using TordaLor.Modularity;

namespace TordaLor.Native
{
    [UsedImplicitly]
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher matcher;

        public WindowTitleMatcher(IStringMatcher matcher)
        {
            this.matcher = matcher;
        }

        /// <summary>
        /// The title is read from the handle on every call, so a renamed window can change the
        /// result.
        /// </summary>
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return matcher.IsMatch(windowHandle.Title);
        }
    }
}

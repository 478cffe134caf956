/*
 * Matches windows that IsOwnWindow accepts and whose extended styles include WS_EX_LAYERED.
 */
using System.Windows;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Ownership is checked first, so this method never reads the extended styles of a
            // window that IsOwnWindow rejects.
            if (!window.IsOwnWindow())
            {
                return false;
            }
            return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}

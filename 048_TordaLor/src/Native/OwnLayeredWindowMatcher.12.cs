/*
 * Window tracker matcher that accepts a handle only when it passes IsOwnWindow and also has the
 * WS_EX_LAYERED extended style.
 */
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // The ownership test runs first, so extended styles are never read for handles that
            // fail it.
            if (!(windowHandle.IsOwnWindow()))
                return false;

            return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}

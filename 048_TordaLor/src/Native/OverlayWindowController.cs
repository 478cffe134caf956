/*
 * Window-tracker predicates that judge an IWindowHandle: one accepts windows IsOwnWindow reports
 * as the process's own, one also requires the WS_EX_LAYERED extended style, and one accepts every
 * window.
 */
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Automation.Peers;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow();
        }
    }

    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Ownership is checked first, so extended styles are read only for own windows.
            if (!window.IsOwnWindow())
            {
                return false;
            }

            // HasFlag tests just the layered bit, so other extended styles don't change the
            // result.
            return window.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }

    internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // No property of the handle is inspected.
            return true;
        }
    }
}

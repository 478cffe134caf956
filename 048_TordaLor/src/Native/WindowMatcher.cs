/*
 * Provides two window-tracker matchers: one accepts any handle whose IsOwnWindow check passes, and
 * the other also requires the WS_EX_LAYERED extended style, narrowing matches to layered windows
 * among those.
 */
using System.Drawing;
using System.Windows.Forms;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Prism.Ioc;
using Unity;
using static PInvoke.User32;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size; 
namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher {
        public bool IsMatch(IWindowHandle windowHandle) {
            return windowHandle.IsOwnWindow();
        }
    }

    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher {
        public bool IsMatch(IWindowHandle windowHandle) {
            // The 0/1 comparison amounts to rejecting any handle that fails IsOwnWindow, so the
            // style check below runs only for those that pass.
            if ((!windowHandle.IsOwnWindow() ? 0 : 1) == 0) {
                return false;
            }

            // HasFlag tests only the WS_EX_LAYERED bit; any other extended styles set on the
            // window do not affect the result.
            return windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }
}

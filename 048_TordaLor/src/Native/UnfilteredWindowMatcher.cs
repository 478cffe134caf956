/*
 * Accepts every window handle without inspecting it, so a tracker using this matcher applies no
 * filtering at all.
 */
using System.Windows;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using static PInvoke.User32;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace TordaLor.Native;

internal sealed class UnfilteredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}

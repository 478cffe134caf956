/*
 * Matches a window exactly when its IsOwnWindow check is true, with no style test.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

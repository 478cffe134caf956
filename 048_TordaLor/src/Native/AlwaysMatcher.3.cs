/*
 * A window tracker matcher that accepts every window handle without inspecting it.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}

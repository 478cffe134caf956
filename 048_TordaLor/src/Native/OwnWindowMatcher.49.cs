/*
 * Window tracker matcher accepting a handle exactly when IsOwnWindow returns true.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle input)
    {
        return input.IsOwnWindow();
    }
}

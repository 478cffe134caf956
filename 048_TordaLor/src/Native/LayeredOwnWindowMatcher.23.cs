/*
 * Matches only window handles that IsOwnWindow accepts and whose extended styles include
 * WS_EX_LAYERED.
 */
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Extensions.Hooks;
using TordaLor.Native;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // The && short-circuits, so the extended styles are read only for handles that pass
        // IsOwnWindow.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

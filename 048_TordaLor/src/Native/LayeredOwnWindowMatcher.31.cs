/*
 * Window matcher that accepts a handle only if IsOwnWindow is true and it has the layered extended
 * style.
 */
using TordaLor.Scaffolding;
using PInvoke;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
  public bool IsMatch(IWindowHandle windowHandle)
  {
    // Because && stops early, WindowStylesEx is read only for handles that IsOwnWindow accepts.
    return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
  }
}

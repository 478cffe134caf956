/*
 * Window matcher that accepts a handle exactly when IsOwnWindow returns true, whatever its styles.
 */
using TordaLor.Scaffolding;
using PInvoke;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
  public bool IsMatch(IWindowHandle windowHandle)
  {
    return windowHandle.IsOwnWindow();
  }
}

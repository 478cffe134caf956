/*
 * Matches a handle only when IsOwnWindow holds and its extended styles include the layered bit.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowLayeredBitMatcher : IWindowTrackerMatcher
{
  public bool IsMatch(IWindowHandle handle)
  {
    var isMatch = handle.IsOwnWindow();
    if (isMatch)
    {
      // Masking makes every other extended style bit irrelevant to the result.
      isMatch = (handle.WindowStylesEx & User32.WindowStylesEx.WS_EX_LAYERED) == User32.WindowStylesEx.WS_EX_LAYERED;
    }

    return isMatch;
  }
}

/*
 * Window matcher whose IsMatch accepts every handle without inspecting it.
 */
using PInvoke;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
  public bool IsMatch(IWindowHandle windowHandle)
  {
    return true;
  }
}

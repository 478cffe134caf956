/*
 * Matches only layered windows for which IsOwnWindow returns true.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
	public bool IsMatch(IWindowHandle windowHandle)
	{
		// Ownership is checked first, so extended styles are read only afterward.
		if (!windowHandle.IsOwnWindow())
		{
			return false;
		}
		return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
	}
}

/*
 * Matches exactly those window handles for which IsOwnWindow returns true.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
	public bool IsMatch(IWindowHandle windowHandle)
	{
		return windowHandle.IsOwnWindow();
	}
}

/*
 * Window-tracker matcher that accepts every window handle, with no filtering.
 */
namespace TordaLor.Native;

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
	public bool IsMatch(IWindowHandle windowHandle)
	{
		return true;
	}
}

/*
 * Matches a window by handing its Title to the injected string matcher and returning that result
 * unchanged.
 */
namespace TordaLor.Native;

internal sealed class TitleStringWindowMatcher : IWindowTrackerMatcher
{
	private readonly IStringMatcher matcher;

	public TitleStringWindowMatcher(IStringMatcher matcher)
	{
		this.matcher = matcher;
	}

	public bool IsMatch(IWindowHandle target)
	{
		return matcher.IsMatch(target.Title);
	}
}

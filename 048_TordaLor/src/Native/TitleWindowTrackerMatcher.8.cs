/*
 * Decides whether a window is tracked by passing its title to an injected string matcher and
 * returning that result.
 */
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class TitleWindowTrackerMatcher : IWindowTrackerMatcher
{
	private readonly IStringMatcher titleMatcher;

	public TitleWindowTrackerMatcher(IStringMatcher titleMatcher)
	{
		this.titleMatcher = titleMatcher;
	}

	public bool IsMatch(IWindowHandle window)
	{
		return titleMatcher.IsMatch(window.Title);
	}
}

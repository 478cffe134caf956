/*
 * Decides whether a window is tracked by passing only its title to an injected string matcher.
 */
namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
  private readonly IStringMatcher matcher;

  public WindowTrackerMatcher(IStringMatcher matcher)
  {
    this.matcher = matcher;
  }

  public bool IsMatch(IWindowHandle window)
  {
    return matcher.IsMatch(window.Title);
  }
}

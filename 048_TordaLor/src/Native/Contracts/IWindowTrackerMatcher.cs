namespace TordaLor.Native;

/// <summary>
/// Decides whether a window is one a window tracker follows.
/// </summary>
public interface IWindowTrackerMatcher
{
    bool IsMatch(IWindowHandle window);
}

namespace TordaLor.Native;

internal sealed class NativeConstants : IWindowTrackerMatcher
{
	private readonly IStringMatcher matcher;

	public NativeConstants(IStringMatcher matcher)
	{
		this.matcher = matcher;
	}

	/// <summary>
	/// Only the window title is matched; the injected matcher decides how.
	/// </summary>
	public bool IsMatch(IWindowHandle target)
	{
		return matcher.IsMatch(target.Title);
	}
}

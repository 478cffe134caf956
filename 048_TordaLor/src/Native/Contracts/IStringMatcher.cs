namespace TordaLor.Native;

/// <summary>
/// Tests a string, e.g. a window title, against a pattern.
/// </summary>
public interface IStringMatcher
{
    bool IsMatch(string value);
}

namespace LorraLia.Scripting.Services;

/// <summary>
/// Names that rewritten script code uses for the things the rewriters add to it.
/// </summary>
public static class ArbitraryNamesHelper
{
    /// <summary>
    /// Name of the token parameter the rewriter adds to script methods, and of the argument it passes on to
    /// Sleep calls.
    /// </summary>
    public const string CancellationTokenName = "cancellationToken";

    /// <summary>
    /// Name of the global method that supplies a value of the given type where the script passed none, e.g.
    /// "__GuardCancellationToken" for "CancellationToken".
    /// </summary>
    public static string GetGuardMethodName(string typeName)
    {
        return $"__Guard{typeName}";
    }
}

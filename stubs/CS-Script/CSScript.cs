// Stand-in for CS-Script (not served): the entry point that hands out the Roslyn evaluator.
namespace CSScriptLib;

public static class CSScript
{
    /// <summary>
    /// Shared evaluator; callers Clone it so that the references they add stay their own.
    /// </summary>
    public static IEvaluator RoslynEvaluator { get; } = new RoslynEvaluator();
}

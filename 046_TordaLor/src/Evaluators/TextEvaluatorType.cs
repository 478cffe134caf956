namespace TordaLor.Evaluators;

/// <summary>
/// How a text condition is matched.
/// </summary>
public enum TextEvaluatorType
{
    WildcardExtended,
}

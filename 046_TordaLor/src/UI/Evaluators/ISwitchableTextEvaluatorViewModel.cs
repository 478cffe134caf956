using TordaLor.Evaluators;

namespace TordaLor.UI.Evaluators;

/// <summary>
/// Matches Text against Expression in the way EvaluatorType names; IsMatch tells whether the current
/// text satisfies it.
/// </summary>
public interface ISwitchableTextEvaluatorViewModel
{
    string Text { get; set; }

    string Expression { get; set; }

    TextEvaluatorType EvaluatorType { get; set; }

    bool IgnoreCase { get; set; }

    bool IsMatch { get; }
}

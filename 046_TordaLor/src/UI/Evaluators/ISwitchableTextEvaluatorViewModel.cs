namespace TordaLor.UI.Evaluators;

/// <summary>
/// Matches Text against Expression; IsMatch tells whether the current text satisfies it.
/// </summary>
public interface ISwitchableTextEvaluatorViewModel
{
    string Text { get; set; }

    string Expression { get; set; }

    bool IsMatch { get; }
}

using System.Text.RegularExpressions;
using TordaLor.Evaluators;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Evaluators;

/// <summary>
/// Re-evaluates IsMatch whenever the text, the expression or a setting changes. WildcardExtended:
/// the expression must match the whole text, '*' standing for any run of characters and '?' for one.
/// </summary>
public sealed class SwitchableTextEvaluatorViewModel : DisposableReactiveObject, ISwitchableTextEvaluatorViewModel
{
    private string text;
    private string expression;
    private TextEvaluatorType evaluatorType;
    private bool ignoreCase;
    private bool isMatch;

    public string Text
    {
        get => text;
        set
        {
            RaiseAndSetIfChanged(ref text, value);
            Evaluate();
        }
    }

    public string Expression
    {
        get => expression;
        set
        {
            RaiseAndSetIfChanged(ref expression, value);
            Evaluate();
        }
    }

    public TextEvaluatorType EvaluatorType
    {
        get => evaluatorType;
        set
        {
            RaiseAndSetIfChanged(ref evaluatorType, value);
            Evaluate();
        }
    }

    public bool IgnoreCase
    {
        get => ignoreCase;
        set
        {
            RaiseAndSetIfChanged(ref ignoreCase, value);
            Evaluate();
        }
    }

    public bool IsMatch
    {
        get => isMatch;
        private set => RaiseAndSetIfChanged(ref isMatch, value);
    }

    private void Evaluate()
    {
        if (text == null || string.IsNullOrEmpty(expression))
        {
            IsMatch = false;
            return;
        }

        var pattern = "^" + Regex.Escape(expression).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
        IsMatch = Regex.IsMatch(text, pattern, RegexOptions.Singleline | (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
    }
}

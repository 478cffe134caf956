/*
 * Declares a window-capture trigger for text, with an engine id and scale, invert and threshold
 * switches. It compares a target text through a switchable evaluator, optionally ignoring case,
 * and its results carry the text.
 */
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using TordaLor.Evaluators;
using TordaLor.UI.Evaluators;


namespace LorraLia.OpenCVAuras.Triggers.TextSearch;

public interface ITextSearchTrigger : IWindowCaptureTrigger<ITextSearchTriggerResult>
{
    string EngineId { get; set; }

    ISwitchableTextEvaluatorViewModel TextEvaluator { get; }
    string SourceText { get; }
    double ScaleFactor { get; set; }
    bool InvertImage { get; set; }
    bool ThresholdImage { get; set; }

    string TargetText { get; set; }
    TextEvaluatorType EvaluatorType { get; set; }

    bool IgnoreCase { get; set; }
}

public interface ITextSearchTriggerResult : ICaptureTriggerResult
{
    string Text { get; init; }
}

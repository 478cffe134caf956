/*
 * Declares a window-capture trigger with a settable target colour, similarity method and
 * comparison granularity, whose results carry a similarity score.
 */
using System.Windows.Media;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.ColorSearch;

public interface IColorSearchTrigger : IWindowCaptureTrigger<IColorSearchTriggerResult>
{
    Color? SourceColor { get; }
    Color TargetColor { get; set; }
    /// <summary>
    /// Read-only, unlike ColorSimilarityThreshold, so the measured value and its settable cutoff
    /// stay apart.
    /// </summary>
    double ColorSimilarity { get; }
    double ColorSimilarityThreshold { get; set; }
    ColorSimilarityMethod SimilarityMethod { get; set; }
    ColorComparisonGranularity ColorComparisonGranularity { get; set; }
}

public interface IColorSearchTriggerResult : ICaptureTriggerResult
{
    double Similarity { get; init; }
}

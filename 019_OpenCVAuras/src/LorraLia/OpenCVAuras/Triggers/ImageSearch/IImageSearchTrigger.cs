/*
 * Declares a window-capture trigger with a settable similarity threshold whose results add a
 * similarity score to the shared capture result.
 */
using System.Drawing;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

public interface IImageSearchTrigger : IWindowCaptureTrigger<IImageSearchTriggerResult>
{
    double SimilarityThreshold { get; set; }

    [System.Obsolete("Left for compatibility reasons with older bindings")]
    Rectangle LastSeenImageLocation { get; }
}

public interface IImageSearchTriggerResult : ICaptureTriggerResult
{
    double Similarity { get; init; }
}

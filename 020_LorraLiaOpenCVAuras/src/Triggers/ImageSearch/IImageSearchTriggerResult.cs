/*
 * Extends the capture result contract with a double Similarity value, set only during
 * initialization.
 */
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

public interface IImageSearchTriggerResult : ICaptureTriggerResult
{
    public double Similarity { get; init; }
}

/*
 * Extends the capture result contract with a double Similarity value, set only during
 * initialization.
 */
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.ColorSearch;

public interface IColorSearchTriggerResult : ICaptureTriggerResult
{
    public double Similarity { get; init; }
}

/*
 * Extends the capture result contract with a Text string, assignable only during initialization.
 */
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.TextSearch;

public interface ITextSearchTriggerResult : ICaptureTriggerResult
{
    public string Text { get; init; }
}

using System.Drawing;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

/// <summary>
/// The common detection outcome: where the match is, and whether there is one (null while undetermined).
/// </summary>
public sealed partial record WindowCaptureTriggerResult
{
    public Rectangle? Bounds { get; init; }

    public bool? Success => SuccessState?.Value;

    public Annotated<bool?> SuccessState { get; init; }
}

using System.Drawing;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

/// <summary>
/// The common detection outcome: where the match is, and whether there is one (null while undetermined).
/// </summary>
public sealed partial record MLSearchTriggerResult
{
    public Rectangle? Bounds { get; init; }

    public bool? Success => SuccessState?.Value;

    public Annotated<bool?> SuccessState { get; init; }
}

using LorraLia.Shared.Model;

namespace LorraLia.OpenCVAuras.Pipeline;

/// <summary>
/// Saved settings of the image effects a capture trigger applies to each frame before searching it.
/// </summary>
public sealed record ImageEffectsPipelineProperties : AuraPropertiesBase
{
    public override int Version { get; set; }
}

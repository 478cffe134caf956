/*
 * Holds optional on/off values for computer vision and input simulation, each null unless set.
 */
using TordaLor.Modularity;

namespace LorraLia.Shared.Sharing;

[PoeConfigMetadata]
public sealed record PackClientFeatureOverrides
{
    public bool? ComputerVision { get; set; }

    public bool? InputSimulation { get; set; }
}

using System.Collections.Immutable;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

/// <summary>
/// The detection result of the image search: every match kept (the best first) and the best similarity.
/// </summary>
public sealed partial record ImageSearchTriggerResult : IImageSearchDetectionResult
{
    public ImmutableArray<TemplateMatchResult> TemplateMatches { get; init; }

    public double Similarity { get; init; }
}

/*
 * Carries the outcome of an image-search trigger: the viewport matrices in force for the search,
 * an array of template matches, and the searched picture as raw bytes.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using LorraLia.Shared.Model;
using LorraLia.Shared.Statistics;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using SharpDX;
using AnchorType = LorraLia.Shared.Model.RegionAnchorType;
using PointF = System.Drawing.PointF;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

public sealed partial record ImageSearchTriggerResult : ICaptureTriggerDetectionResult
{
    public required ViewportTransformationMatrices ViewportTransforms { get; init; }
    
    public required TemplateMatchResult[] RoiMatches { get; init; }

    public required byte[] SearchPicture { get; init; }
}

public readonly record struct TemplateMatchResult(double Similarity, Rectangle Bounds)
{
    public static readonly TemplateMatchResult Empty = new();

    /// <summary>
    /// Chains to the primary constructor with similarity 0 and Rectangle.Empty, so new() and Empty
    /// give the same all-zero match.
    /// </summary>
    public TemplateMatchResult() : this(0, Rectangle.Empty)
    {
    }
}

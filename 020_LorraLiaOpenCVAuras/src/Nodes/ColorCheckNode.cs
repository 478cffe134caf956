using System.Drawing;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Nodes.MLFindClass;
using LorraLia.OpenCVAuras.Scaffolding;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.ColorSearch;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Nodes.ColorCheck;

/// <summary>
/// Succeeds when the screen holds a colour whose similarity to TargetColor lies in SimilarityThreshold (its upper
/// bound only when UseUpperBound), sampled at ColorComparisonGranularity.
/// </summary>
[AuraEntity(Name = "Color Check", Category = "Computer Vision")]
public sealed class ColorCheckNode : CaptureNodeBase<ColorCheckNodeProperties>
{
    private Bgr targetColor;

    public ValueRange<Percentage> SimilarityThreshold { get; set; } = new() { Min = new Percentage(90), Max = new Percentage(100) };

    public double MaxColorSimilarityThreshold { get; set; }

    public ColorSimilarityMethod SimilarityMethod { get; set; }

    public ColorComparisonGranularity ColorComparisonGranularity { get; set; }

    protected override (bool Found, Rectangle? Bounds, object Result, string ResultVariable) Search(Image<Bgr, byte> image, CancellationToken cancellationToken)
    {
        var (similarity, color, bounds) = ColorMatcher.FindMostSimilar(image, targetColor, SimilarityMethod, ColorComparisonGranularity);
        var found = similarity >= SimilarityThreshold.Min.Value && (!SimilarityThreshold.UseUpperBound || similarity <= SimilarityThreshold.Max.Value);
        var result = new ColorSearchDetectionResult
        {
            Similarity = similarity,
            SourceColor = color.ToWinColor(),
            TargetColor = targetColor.ToWinColor(),
            Bounds = found ? bounds : null,
            SuccessState = new Annotated<bool?>(found, $"Similarity {similarity:F1}%"),
        };
        return (found, result.Bounds, result, WellKnownCvVariables.CvColorCheckResult);
    }

    protected override void VisitLoad(ColorCheckNodeProperties source)
    {
        base.VisitLoad(source);
        var pixel = source.TargetColor.ToPixel<SixLabors.ImageSharp.PixelFormats.Rgba32>();
        targetColor = new Bgr(pixel.B, pixel.G, pixel.R);
        SimilarityThreshold = source.SimilarityThreshold;
        MaxColorSimilarityThreshold = source.MaxColorSimilarityThreshold;
        SimilarityMethod = source.SimilarityMethod;
        ColorComparisonGranularity = source.ColorComparisonGranularity;
    }

    protected override void VisitSave(ColorCheckNodeProperties target)
    {
        base.VisitSave(target);
        target.TargetColor = SixLabors.ImageSharp.Color.FromRgb((byte)targetColor.Red, (byte)targetColor.Green, (byte)targetColor.Blue);
        target.SimilarityThreshold = SimilarityThreshold;
        target.MaxColorSimilarityThreshold = MaxColorSimilarityThreshold;
        target.SimilarityMethod = SimilarityMethod;
        target.ColorComparisonGranularity = ColorComparisonGranularity;
    }
}

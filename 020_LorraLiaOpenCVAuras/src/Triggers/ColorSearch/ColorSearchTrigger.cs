using System.Drawing;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Scaffolding;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.ColorSearch;

/// <summary>
/// Compares the colours of the target region with TargetColor at the chosen granularity (ColorMatcher); the most
/// similar sample is the result, found while its similarity (0-100) lies between the minimum and maximum thresholds.
/// </summary>
[AuraEntity(Name = "Color Search", Category = "Computer Vision")]
public sealed class ColorSearchTrigger : WindowCaptureTriggerBase<ColorSearchTriggerProperties, IColorSearchDetectionResult>, IColorSearchTrigger
{
    private Bgr targetColor;
    private Bgr? sourceColor;

    public ColorSearchTrigger(IWindowSelector windowSelector, IWindowImageCapture imageCapture, IComplexPositionModel windowRegion) : base(windowSelector, imageCapture, windowRegion)
    {
    }

    System.Windows.Media.Color? IColorSearchTrigger.SourceColor => sourceColor?.ToWpfColor();

    System.Windows.Media.Color IColorSearchTrigger.TargetColor
    {
        get => targetColor.ToWpfColor();
        set => targetColor = value.ToColor<Bgr>();
    }

    public double ColorSimilarity { get; private set; }

    public double ColorSimilarityThreshold { get; set; } = 90;

    public double MaxColorSimilarityThreshold { get; set; } = 100;

    public ColorSimilarityMethod SimilarityMethod { get; set; }

    public ColorComparisonGranularity ColorComparisonGranularity { get; set; }

    protected override IColorSearchDetectionResult Detect(Image<Bgr, byte> image, Image<Bgr, byte> output, CancellationToken cancellationToken)
    {
        var (bestSimilarity, found, bounds) = ColorMatcher.FindMostSimilar(image, targetColor, SimilarityMethod, ColorComparisonGranularity);
        var isMatch = bestSimilarity >= ColorSimilarityThreshold && bestSimilarity <= MaxColorSimilarityThreshold;
        sourceColor = found;
        ColorSimilarity = bestSimilarity;
        if (isMatch)
        {
            DrawBounds(output, bounds);
        }

        return new ColorSearchDetectionResult
        {
            Similarity = bestSimilarity,
            SourceColor = found.ToWinColor(),
            TargetColor = targetColor.ToWinColor(),
            Bounds = isMatch ? bounds : null,
            SuccessState = new Annotated<bool?>(isMatch, $"Similarity {bestSimilarity:F1}% of {found} to {targetColor}"),
        };
    }

    protected override void VisitLoad(ColorSearchTriggerProperties source)
    {
        base.VisitLoad(source);
        var pixel = source.TargetColor.ToPixel<SixLabors.ImageSharp.PixelFormats.Rgba32>();
        targetColor = new Bgr(pixel.B, pixel.G, pixel.R);
        ColorSimilarityThreshold = source.MinSimilarityThreshold;
        MaxColorSimilarityThreshold = source.MaxSimilarityThreshold;
        SimilarityMethod = source.SimilarityMethod;
        ColorComparisonGranularity = source.ColorComparisonGranularity;
    }

    protected override void VisitSave(ColorSearchTriggerProperties target)
    {
        base.VisitSave(target);
        target.TargetColor = SixLabors.ImageSharp.Color.FromRgb((byte)targetColor.Red, (byte)targetColor.Green, (byte)targetColor.Blue);
        target.MinSimilarityThreshold = ColorSimilarityThreshold;
        target.MaxSimilarityThreshold = MaxColorSimilarityThreshold;
        target.SimilarityMethod = SimilarityMethod;
        target.ColorComparisonGranularity = ColorComparisonGranularity;
    }
}

/// <summary>
/// The most similar colour sample of a colour search.
/// </summary>
internal sealed record ColorSearchDetectionResult : IColorSearchDetectionResult
{
    public double Similarity { get; init; }

    public Color TargetColor { get; init; }

    public Color SourceColor { get; init; }

    public Rectangle? Bounds { get; init; }

    public bool? Success => SuccessState?.Value;

    public Annotated<bool?> SuccessState { get; init; }
}

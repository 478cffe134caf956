using System.Collections.Immutable;
using System.Drawing;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Nodes.MLFindClass;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.ImageSearch;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Nodes.ImageSearch;

/// <summary>
/// Succeeds when the picture (ImageData) is on the screen with a similarity of at least the lower bound of
/// SimilarityThreshold (TemplateSearch).
/// </summary>
[AuraEntity(Name = "Image Search", Category = "Computer Vision")]
public sealed class ImageSearchNode : CaptureNodeBase<ImageSearchNodeProperties>
{
    private BinaryResourceRef imageData;
    private Image<Bgr, byte> template;

    public BinaryResourceRef ImageData
    {
        get => imageData;
        set
        {
            imageData = value;
            template?.Dispose();
            template = null;
        }
    }

    public ValueRange<Percentage> SimilarityThreshold { get; set; } = new() { Min = new Percentage(90), Max = new Percentage(100) };

    public bool IncludeAllMatches { get; set; }

    public double OverlapThreshold { get; set; } = 90;

    public bool OnScreenDrawBoundingBoxes { get; set; }

    public bool OnScreenDrawLabels { get; set; }

    protected override (bool Found, Rectangle? Bounds, object Result, string ResultVariable) Search(Image<Bgr, byte> image, CancellationToken cancellationToken)
    {
        var picture = template ??= TemplateSearch.Decode(imageData);
        var (best, matches) = TemplateSearch.Find(image, picture, SimilarityThreshold.Min.Value, OverlapThreshold, IncludeAllMatches, cancellationToken);
        var found = matches.Count > 0;
        var result = new ImageSearchTriggerResult
        {
            ViewportTransforms = ViewportTransformationMatrices.Identity,
            RoiMatches = matches.ToArray(),
            TemplateMatches = matches.ToImmutableArray(),
            SearchPicture = imageData?.Value,
            Similarity = best.Similarity,
            Bounds = found ? matches[0].Bounds : null,
            SuccessState = new Annotated<bool?>(found, $"Best similarity {best.Similarity:F1}%"),
        };
        return (found, result.Bounds, result, WellKnownCvVariables.CvImageSearchResult);
    }

    protected override void VisitLoad(ImageSearchNodeProperties source)
    {
        base.VisitLoad(source);
        ImageData = source.ImageData;
        SimilarityThreshold = source.SimilarityThreshold;
        IncludeAllMatches = source.IncludeAllMatches;
        OverlapThreshold = source.OverlapThreshold;
        OnScreenDrawBoundingBoxes = source.OnScreenDrawBoundingBoxes;
        OnScreenDrawLabels = source.OnScreenDrawLabels;
    }

    protected override void VisitSave(ImageSearchNodeProperties target)
    {
        base.VisitSave(target);
        target.ImageData = ImageData;
        target.ImageSize = template == null ? target.ImageSize : new SixLabors.ImageSharp.Size(template.Width, template.Height);
        target.SimilarityThreshold = SimilarityThreshold;
        target.IncludeAllMatches = IncludeAllMatches;
        target.OverlapThreshold = OverlapThreshold;
        target.OnScreenDrawBoundingBoxes = OnScreenDrawBoundingBoxes;
        target.OnScreenDrawLabels = OnScreenDrawLabels;
    }
}

using System.Collections.Immutable;
using System.Drawing;
using System.IO;
using System.Threading;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

/// <summary>
/// Looks for the template picture (ImageData, an encoded image file) in the target region (TemplateSearch): a
/// position whose similarity (0-100) reaches SimilarityThreshold is a match; with IncludeAllMatches every match is
/// kept whose overlap with a better one stays at most OverlapThreshold percent.
/// </summary>
[AuraEntity(Name = "Image Search", Category = "Computer Vision")]
public sealed class ImageSearchTrigger : WindowCaptureTriggerBase<ImageSearchTriggerProperties, IImageSearchDetectionResult>, IImageSearchTrigger
{
    private BinaryResourceRef imageData;
    private Image<Bgr, byte> template;

    public ImageSearchTrigger(IWindowSelector windowSelector, IWindowImageCapture imageCapture, IComplexPositionModel windowRegion) : base(windowSelector, imageCapture, windowRegion)
    {
    }

    public double Similarity { get; private set; }

    public double SimilarityThreshold { get; set; } = 90;

    public double OverlapThreshold { get; set; } = 90;

    public bool IncludeAllMatches { get; set; }

    public Rectangle LastSeenImageLocation { get; private set; }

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

    public void LoadTemplateFromImage(Image image)
    {
        using var stream = new MemoryStream();
        image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        ImageData = new BinaryResourceRef { Value = stream.ToArray() };
    }

    protected override IImageSearchDetectionResult Detect(Image<Bgr, byte> image, Image<Bgr, byte> output, CancellationToken cancellationToken)
    {
        var picture = template ??= TemplateSearch.Decode(imageData);
        var (best, matches) = TemplateSearch.Find(image, picture, SimilarityThreshold, OverlapThreshold, IncludeAllMatches, cancellationToken);
        matches.ForEach(x => DrawBounds(output, x.Bounds));
        Similarity = best.Similarity;
        var isMatch = matches.Count > 0;
        if (isMatch)
        {
            LastSeenImageLocation = matches[0].Bounds;
        }

        return new ImageSearchTriggerResult
        {
            ViewportTransforms = ViewportTransformationMatrices.Identity,
            RoiMatches = matches.ToArray(),
            TemplateMatches = matches.ToImmutableArray(),
            SearchPicture = imageData?.Value,
            Similarity = best.Similarity,
            Bounds = isMatch ? matches[0].Bounds : null,
            SuccessState = new Annotated<bool?>(isMatch, picture == null ? "No picture to search for" : $"Best similarity {best.Similarity:F1}% at {best.Bounds}"),
        };
    }

    protected override void VisitLoad(ImageSearchTriggerProperties source)
    {
        base.VisitLoad(source);
        SimilarityThreshold = source.SimilarityThreshold;
        OverlapThreshold = source.OverlapThreshold;
        IncludeAllMatches = source.IncludeAllMatches;
        ImageData = source.ImageData;
    }

    protected override void VisitSave(ImageSearchTriggerProperties target)
    {
        base.VisitSave(target);
        target.SimilarityThreshold = SimilarityThreshold;
        target.OverlapThreshold = OverlapThreshold;
        target.IncludeAllMatches = IncludeAllMatches;
        target.ImageData = ImageData;
        target.ImageSize = template == null ? default : new SixLabors.ImageSharp.Size(template.Width, template.Height);
    }
}

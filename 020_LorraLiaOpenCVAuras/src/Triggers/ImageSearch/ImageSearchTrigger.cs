using System.Collections.Immutable;
using System.Drawing;
using System.IO;
using System.Threading;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using SixLabors.ImageSharp.PixelFormats;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

/// <summary>
/// Looks for the template picture (ImageData, an encoded image file) in the target region by normalized correlation
/// (OpenCV's TM_CCOEFF_NORMED); a position whose similarity (0-100) reaches SimilarityThreshold is a match. With
/// IncludeAllMatches every match is kept whose overlap with a better one stays at most OverlapThreshold percent.
/// </summary>
[AuraEntity(Name = "Image Search", Category = "Computer Vision")]
internal sealed class ImageSearchTrigger : WindowCaptureTriggerBase<ImageSearchTriggerProperties, IImageSearchDetectionResult>, IImageSearchTrigger
{
    private const int MaxMatches = 100;

    private BinaryResourceRef imageData;
    private Image<Bgr, byte> template;

    public ImageSearchTrigger(IWindowSelector windowSelector, IWindowImageCapture imageCapture) : base(windowSelector, imageCapture)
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
        var picture = template ??= DecodeTemplate(imageData);
        var matches = new List<TemplateMatchResult>();
        var best = TemplateMatchResult.Empty;
        if (picture != null && picture.Width <= image.Width && picture.Height <= image.Height)
        {
            using var scores = new Mat();
            CvInvoke.MatchTemplate(image, picture, scores, TemplateMatchingType.CcoeffNormed);
            while (matches.Count < MaxMatches)
            {
                cancellationToken.ThrowIfCancellationRequested();
                double minValue = 0, maxValue = 0;
                Point minLocation = default, maxLocation = default;
                CvInvoke.MinMaxLoc(scores, ref minValue, ref maxValue, ref minLocation, ref maxLocation);
                var match = new TemplateMatchResult(maxValue * 100, new Rectangle(maxLocation, picture.Size));
                if (matches.Count == 0)
                {
                    best = match;
                }

                if (match.Similarity < SimilarityThreshold)
                {
                    break;
                }

                if (matches.All(x => OverlapPercent(x.Bounds, match.Bounds) <= OverlapThreshold))
                {
                    matches.Add(match);
                }

                if (!IncludeAllMatches)
                {
                    break;
                }

                // The neighbours of a peak score nearly as high: clear the positions within half a template of it.
                CvInvoke.Rectangle(scores, new Rectangle(maxLocation.X - picture.Width / 2, maxLocation.Y - picture.Height / 2, picture.Width, picture.Height), new MCvScalar(-1), -1);
            }
        }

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

    private static double OverlapPercent(Rectangle first, Rectangle second)
    {
        var intersection = Rectangle.Intersect(first, second);
        var intersectionArea = (double)intersection.Width * intersection.Height;
        var unionArea = (double)first.Width * first.Height + (double)second.Width * second.Height - intersectionArea;
        return unionArea <= 0 ? 0 : 100 * intersectionArea / unionArea;
    }

    /// <summary>
    /// The picture decoded by ImageSharp (PNG, JPEG, BMP, GIF, ...); null when there are no bytes.
    /// </summary>
    private static unsafe Image<Bgr, byte> DecodeTemplate(BinaryResourceRef resource)
    {
        if (resource?.Value is not { Length: > 0 } bytes)
        {
            return null;
        }

        using var decoded = SixLabors.ImageSharp.Image.Load<Bgr24>(bytes);
        var pixels = new byte[decoded.Width * decoded.Height * 3];
        decoded.CopyPixelDataTo(pixels);
        fixed (byte* scan0 = pixels)
        {
            using var wrapped = new Image<Bgr, byte>(decoded.Width, decoded.Height, decoded.Width * 3, (IntPtr)scan0);
            return wrapped.Clone();
        }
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

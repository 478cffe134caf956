using System.Drawing;
using System.Threading;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Triggers.ImageSearch;
using SixLabors.ImageSharp.PixelFormats;
using TordaLor.Modularity;

namespace LorraLia.OpenCVAuras.Services;

/// <summary>
/// The image search of the image trigger and node: the template is slid over the image with normalized correlation
/// (OpenCV's TM_CCOEFF_NORMED); a position whose similarity (0-100) reaches the threshold is a match. With
/// includeAllMatches every match is kept whose overlap (intersection over union, percent) with a better one stays
/// at most overlapThreshold.
/// </summary>
internal static class TemplateSearch
{
    private const int MaxMatches = 100;

    public static (TemplateMatchResult Best, List<TemplateMatchResult> Matches) Find(
        Image<Bgr, byte> image, Image<Bgr, byte> template, double similarityThreshold, double overlapThreshold, bool includeAllMatches, CancellationToken cancellationToken)
    {
        var matches = new List<TemplateMatchResult>();
        var best = TemplateMatchResult.Empty;
        if (template == null || template.Width > image.Width || template.Height > image.Height)
        {
            return (best, matches);
        }

        using var scores = new Mat();
        CvInvoke.MatchTemplate(image, template, scores, TemplateMatchingType.CcoeffNormed);
        while (matches.Count < MaxMatches)
        {
            cancellationToken.ThrowIfCancellationRequested();
            double minValue = 0, maxValue = 0;
            Point minLocation = default, maxLocation = default;
            CvInvoke.MinMaxLoc(scores, ref minValue, ref maxValue, ref minLocation, ref maxLocation);
            var match = new TemplateMatchResult(maxValue * 100, new Rectangle(maxLocation, template.Size));
            if (best == TemplateMatchResult.Empty)
            {
                best = match;
            }

            if (match.Similarity < similarityThreshold)
            {
                break;
            }

            if (matches.All(x => OverlapPercent(x.Bounds, match.Bounds) <= overlapThreshold))
            {
                matches.Add(match);
            }

            if (!includeAllMatches)
            {
                break;
            }

            // The neighbours of a peak score nearly as high: clear the positions within half a template of it.
            CvInvoke.Rectangle(scores, new Rectangle(maxLocation.X - template.Width / 2, maxLocation.Y - template.Height / 2, template.Width, template.Height), new MCvScalar(-1), -1);
        }

        return (best, matches);
    }

    /// <summary>
    /// The picture decoded by ImageSharp (PNG, JPEG, BMP, GIF, ...); null when there are no bytes.
    /// </summary>
    public static unsafe Image<Bgr, byte> Decode(BinaryResourceRef resource)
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

    private static double OverlapPercent(Rectangle first, Rectangle second)
    {
        var intersection = Rectangle.Intersect(first, second);
        var intersectionArea = (double)intersection.Width * intersection.Height;
        var unionArea = (double)first.Width * first.Height + (double)second.Width * second.Height - intersectionArea;
        return unionArea <= 0 ? 0 : 100 * intersectionArea / unionArea;
    }
}

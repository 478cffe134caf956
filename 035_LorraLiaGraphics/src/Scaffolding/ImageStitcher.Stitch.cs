using System;
using System.Drawing;
using System.Linq;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace LorraLia.Graphics.Scaffolding;

public sealed partial class ImageStitcher
{
    /// <summary>
    /// A perspective transform needs at least four point pairs.
    /// </summary>
    private const int MinMatchCount = 4;

    /// <summary>
    /// Places image onto canvas where the key points of both match: the result holds the canvas and the
    /// image warped onto it, grown to fit both, with the image drawn over the canvas. Without a canvas the
    /// result is a copy of the image; with too few matches it is a copy of the canvas.
    /// </summary>
    private static Image<Bgr, byte> Stitch(ImageWithKeyPoints image, ImageWithKeyPoints canvas)
    {
        if (canvas == null)
        {
            return image.Image.Clone();
        }

        using var matcher = new BFMatcher(DistanceType.Hamming, crossCheck: true);
        using var matches = new VectorOfDMatch();
        if (image.KeyPoints.Size > 0 && canvas.KeyPoints.Size > 0)
        {
            matcher.Match(image.Descriptors, canvas.Descriptors, matches);
        }

        if (matches.Size < MinMatchCount)
        {
            return canvas.Image.Clone();
        }

        var imageKeyPoints = image.KeyPoints.ToArray();
        var canvasKeyPoints = canvas.KeyPoints.ToArray();
        var matchArray = matches.ToArray();
        var imagePoints = matchArray.Select(x => imageKeyPoints[x.QueryIdx].Point).ToArray();
        var canvasPoints = matchArray.Select(x => canvasKeyPoints[x.TrainIdx].Point).ToArray();
        using var homography = CvInvoke.FindHomography(imagePoints, canvasPoints, RobustEstimationAlgorithm.Ransac);
        if (homography.IsEmpty)
        {
            return canvas.Image.Clone();
        }

        // Bounds of the image corners on the canvas decide how far the result grows left/up and right/down.
        var corners = CvInvoke.PerspectiveTransform(new[]
        {
            new PointF(0, 0), new PointF(image.Image.Width, 0), new PointF(image.Image.Width, image.Image.Height), new PointF(0, image.Image.Height)
        }, homography);
        var left = Math.Min(0, (int)Math.Floor(corners.Min(x => x.X)));
        var top = Math.Min(0, (int)Math.Floor(corners.Min(x => x.Y)));
        var right = Math.Max(canvas.Image.Width, (int)Math.Ceiling(corners.Max(x => x.X)));
        var bottom = Math.Max(canvas.Image.Height, (int)Math.Ceiling(corners.Max(x => x.Y)));

        var result = new Image<Bgr, byte>(right - left, bottom - top);
        using (result.UseROI(new Rectangle(-left, -top, canvas.Image.Width, canvas.Image.Height)))
        {
            canvas.Image.CopyTo(result);
        }

        // Shifting by (-left, -top) keeps the whole warped image inside the result.
        var h = (double[,])homography.GetData();
        using var shifted = new Mat(3, 3, DepthType.Cv64F, 1);
        shifted.SetTo(new[]
        {
            h[0, 0] - left * h[2, 0], h[0, 1] - left * h[2, 1], h[0, 2] - left * h[2, 2],
            h[1, 0] - top * h[2, 0], h[1, 1] - top * h[2, 1], h[1, 2] - top * h[2, 2],
            h[2, 0], h[2, 1], h[2, 2]
        });
        CvInvoke.WarpPerspective(image.Image, result, shifted, result.Size, Inter.Linear, Warp.Default, BorderType.Transparent);
        return result;
    }
}

/*
 * Grows a canvas image by keypoint matching. Each `Add` rotates the canvas and the incoming image
 * by 90 degrees and passes them with their keypoints to `MatchingExtensions.Match`. It then
 * rotates the results back by 270 degrees, replaces `Canvas`, and rebuilds `KeyPoints` from the
 * matched keypoints. The canvas starts as a 1×1 image with no keypoints.
 */
using System.Drawing;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Stitching;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace LorraLia.OpenCVAuras.Scaffolding;

public sealed class ImageStitcher
{
    public Image<Bgr, byte> Canvas { get; private set; } = new(1, 1);

    public VectorOfKeyPoint KeyPoints { get; } = new();

    public void Add(ImageWithKeyPoints imageWithKeyPoints)
    {
        // `Rotate` with `crop` false enlarges the output to keep the whole image, so a 90-degree
        // turn swaps width and height. The later 270-degree turn restores the original
        // orientation.
        using var newCanvas = Rotate90(Canvas);
        using var newImage = Rotate90(imageWithKeyPoints.Image);
        var bounded = MatchingExtensions.Match(newCanvas, KeyPoints, newImage, new VectorOfKeyPoint(imageWithKeyPoints.KeyPoints.ToArray()));
        var canvasResult = Rotate270(bounded.Canvas);
        // The keypoints are rebuilt in a fixed order: the canvas's matched points first, then the
        // bounded content's points appended below.
        KeyPoints.Clear();
        KeyPoints.Push(bounded.Canvas.MatchKeypoints);
        Canvas = canvasResult;

        // The caller's image is overwritten with the matched content after it is rotated back.
        using var boundedCanvas = Rotate270(bounded.BoundedContent);
        boundedCanvas.CopyTo(imageWithKeyPoints.Image);

        using var boundedCanvasImage = Rotate270(bounded.BoundedContent.ImageToStitch);
        boundedCanvasImage.CopyTo(imageWithKeyPoints.Image);

        KeyPoints.Push(bounded.BoundedContent.MatchKeypoints);
    }

    private static Image<T, TU> Rotate90<T, TU>(Image<T, TU> source) where T : struct, IColor where TU : struct
    {
        return source.Rotate(90, new T(), false);
    }

    private static Image<T, TU> Rotate270<T, TU>(Image<T, TU> source) where T : struct, IColor where TU : struct
    {
        return source.Rotate(270, new T(), false);
    }
}

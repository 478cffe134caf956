using Emgu.CV;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace LorraLia.Graphics.Scaffolding;

public sealed partial class ImageWithKeyPoints
{
    /// <summary>
    /// Finds the key points of image with ORB, one 32-byte descriptor row per key point. The result owns
    /// image. No image (a stitcher without a canvas yet) gives null.
    /// </summary>
    public static ImageWithKeyPoints New(Image<Bgr, byte> image)
    {
        if (image == null)
        {
            return null;
        }

        var keyPoints = new VectorOfKeyPoint();
        var descriptors = new Mat();
        using var detector = new ORB();
        detector.DetectAndCompute(image, null, keyPoints, descriptors, false);
        return new ImageWithKeyPoints
        {
            Image = image,
            KeyPoints = keyPoints,
            Descriptors = descriptors
        };
    }
}

// Stand-in for Emgu.CV's CvInvoke (the package is not served here): the OpenCV functions that LorraLia
// calls, each handed on to the OpenCvSharp function of the same meaning.
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Cv2 = OpenCvSharp.Cv2;

namespace Emgu.CV;

public static class CvInvoke
{
    /// <summary>
    /// Whether OpenCV may run calls through OpenCL. OpenCvSharp runs every call here on Mat, which never
    /// goes through OpenCL, so the setting is only kept.
    /// </summary>
    public static bool UseOpenCL { get; set; }

    /// <summary>
    /// Fills dst with normally distributed random values.
    /// </summary>
    public static void Randn(IInputOutputArray dst, MCvScalar mean, MCvScalar stddev)
    {
        Cv2.Randn(dst.GetInputOutputArray(), mean.ToScalar(), stddev.ToScalar());
    }

    /// <summary>
    /// dst is 255 where every channel of src lies within [lower, upper], else 0.
    /// </summary>
    public static void InRange(IInputArray src, IInputArray lower, IInputArray upper, IOutputArray dst)
    {
        Cv2.InRange(src.GetInputArray(), lower.GetInputArray(), upper.GetInputArray(), dst.GetOutputArray());
    }

    /// <summary>
    /// The locations (x, y) of the non-zero pixels.
    /// </summary>
    public static void FindNonZero(IInputArray src, IOutputArray idx)
    {
        Cv2.FindNonZero(src.GetInputArray(), idx.GetOutputArray());
    }

    public static void Multiply(IInputArray src1, IInputArray src2, IOutputArray dst)
    {
        Cv2.Multiply(src1.GetInputArray(), src2.GetInputArray(), dst.GetOutputArray());
    }

    public static void Subtract(IInputArray src1, IInputArray src2, IOutputArray dst)
    {
        Cv2.Subtract(src1.GetInputArray(), src2.GetInputArray(), dst.GetOutputArray());
    }

    public static void Exp(IInputArray src, IOutputArray dst)
    {
        Cv2.Exp(src.GetInputArray(), dst.GetOutputArray());
    }

    public static void Pow(IInputArray src, double power, IOutputArray dst)
    {
        Cv2.Pow(src.GetInputArray(), power, dst.GetOutputArray());
    }

    /// <summary>
    /// dst = src1 * alpha + src2 * beta + gamma.
    /// </summary>
    public static void AddWeighted(IInputArray src1, double alpha, IInputArray src2, double beta, double gamma, IOutputArray dst)
    {
        Cv2.AddWeighted(src1.GetInputArray(), alpha, src2.GetInputArray(), beta, gamma, dst.GetOutputArray());
    }

    /// <summary>
    /// Finds the contours of the non-zero regions of image; hierarchy is not filled.
    /// </summary>
    public static void FindContours(IInputOutputArray image, VectorOfVectorOfPoint contours, IOutputArray hierarchy, RetrType mode, ChainApproxMethod method)
    {
        Cv2.FindContours(image.GetInputArray(), out OpenCvSharp.Point[][] found, out _, (OpenCvSharp.RetrievalModes)mode, (OpenCvSharp.ContourApproximationModes)method);
        contours.SetValues(found.Select(contour => contour.Select(x => new Point(x.X, x.Y)).ToArray()).ToArray());
    }

    /// <summary>
    /// Approximates curve with a polygon whose points lie at most epsilon from it.
    /// </summary>
    public static void ApproxPolyDP(IInputArray curve, IOutputArray approxCurve, double epsilon, bool closed)
    {
        Cv2.ApproxPolyDP(curve.GetInputArray(), approxCurve.GetOutputArray(), epsilon, closed);
    }

    /// <summary>
    /// The 3x3 perspective transform that maps srcPoints onto dstPoints; empty when none is found.
    /// </summary>
    public static Mat FindHomography(PointF[] srcPoints, PointF[] dstPoints, RobustEstimationAlgorithm method, double ransacReprojThreshold = 3)
    {
        var homography = Cv2.FindHomography(
            srcPoints.Select(x => new OpenCvSharp.Point2d(x.X, x.Y)),
            dstPoints.Select(x => new OpenCvSharp.Point2d(x.X, x.Y)),
            (OpenCvSharp.HomographyMethods)method,
            ransacReprojThreshold);
        return new Mat(homography);
    }

    public static PointF[] PerspectiveTransform(PointF[] src, Mat mat)
    {
        return Cv2.PerspectiveTransform(src.Select(x => new OpenCvSharp.Point2f(x.X, x.Y)), mat.CvMat)
            .Select(x => new PointF(x.X, x.Y))
            .ToArray();
    }

    /// <summary>
    /// Warps src by the 2x3 matrix into dst of size dsize.
    /// </summary>
    public static void WarpAffine(IInputArray src, IOutputArray dst, IInputArray mapMatrix, Size dsize, Inter interMethod = Inter.Linear, Warp warpType = Warp.Default, BorderType borderMode = BorderType.Constant, MCvScalar borderValue = default)
    {
        Cv2.WarpAffine(src.GetInputArray(), dst.GetOutputArray(), mapMatrix.GetInputArray(), new OpenCvSharp.Size(dsize.Width, dsize.Height), (OpenCvSharp.InterpolationFlags)((int)interMethod | (int)warpType), (OpenCvSharp.BorderTypes)borderMode, borderValue.ToScalar());
    }

    /// <summary>
    /// Warps src by the 3x3 matrix into dst of size dsize; with BorderType.Transparent the dst pixels
    /// that src does not cover keep their values.
    /// </summary>
    public static void WarpPerspective(IInputArray src, IOutputArray dst, IInputArray mapMatrix, Size dsize, Inter interpolationType = Inter.Linear, Warp warpType = Warp.Default, BorderType borderMode = BorderType.Constant, MCvScalar borderValue = default)
    {
        Cv2.WarpPerspective(src.GetInputArray(), dst.GetOutputArray(), mapMatrix.GetInputArray(), new OpenCvSharp.Size(dsize.Width, dsize.Height), (OpenCvSharp.InterpolationFlags)((int)interpolationType | (int)warpType), (OpenCvSharp.BorderTypes)borderMode, borderValue.ToScalar());
    }

    /// <summary>
    /// Resizes src into dst: to dsize, or by the factors fx and fy when dsize is empty.
    /// </summary>
    public static void Resize(IInputArray src, IOutputArray dst, Size dsize, double fx = 0, double fy = 0, Inter interpolation = Inter.Linear)
    {
        Cv2.Resize(src.GetInputArray(), dst.GetOutputArray(), new OpenCvSharp.Size(dsize.Width, dsize.Height), fx, fy, (OpenCvSharp.InterpolationFlags)interpolation);
    }

    /// <summary>
    /// With ThresholdType.Binary, dst is maxValue where src is above threshold and 0 elsewhere.
    /// </summary>
    public static double Threshold(IInputArray src, IOutputArray dst, double threshold, double maxValue, ThresholdType thresholdType)
    {
        return Cv2.Threshold(src.GetInputArray(), dst.GetOutputArray(), threshold, maxValue, (OpenCvSharp.ThresholdTypes)thresholdType);
    }

    /// <summary>
    /// Draws the outline of rect (thickness pixels wide) in color; a negative thickness fills it.
    /// </summary>
    public static void Rectangle(IInputOutputArray img, Rectangle rect, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
    {
        Cv2.Rectangle(img.GetInputOutputArray(), new OpenCvSharp.Rect(rect.X, rect.Y, rect.Width, rect.Height), color.ToScalar(), thickness, (OpenCvSharp.LineTypes)lineType, shift);
    }

    /// <summary>
    /// Slides templ over image; result holds the score of each position, (W - w + 1) x (H - h + 1).
    /// </summary>
    public static void MatchTemplate(IInputArray image, IInputArray templ, IOutputArray result, TemplateMatchingType method, IInputArray mask = null)
    {
        Cv2.MatchTemplate(image.GetInputArray(), templ.GetInputArray(), result.GetOutputArray(), (OpenCvSharp.TemplateMatchModes)method, mask?.GetInputArray());
    }

    /// <summary>
    /// The smallest and largest values of a single-channel array and their locations.
    /// </summary>
    public static void MinMaxLoc(IInputArray arr, ref double minVal, ref double maxVal, ref Point minLoc, ref Point maxLoc, IInputArray mask = null)
    {
        Cv2.MinMaxLoc(arr.GetInputArray(), out minVal, out maxVal, out var min, out var max, mask?.GetInputArray());
        minLoc = new Point(min.X, min.Y);
        maxLoc = new Point(max.X, max.Y);
    }

    /// <summary>
    /// dst = ~src, each bit inverted.
    /// </summary>
    public static void BitwiseNot(IInputArray src, IOutputArray dst, IInputArray mask = null)
    {
        Cv2.BitwiseNot(src.GetInputArray(), dst.GetOutputArray(), mask?.GetInputArray());
    }
}

// Stand-in for Emgu.CV's ORB feature detector (the package is not served here): OpenCV's ORB, which
// finds key points and computes a 32-byte binary descriptor for each.
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace Emgu.CV.Features2D;

public class ORB : IDisposable
{
    private readonly OpenCvSharp.ORB orb;

    public ORB(int numberOfFeatures = 500)
    {
        orb = OpenCvSharp.ORB.Create(numberOfFeatures);
    }

    /// <summary>
    /// Finds the key points of image (where mask, when given, is non-zero) and writes one descriptor row
    /// per key point.
    /// </summary>
    public void DetectAndCompute(IInputArray image, IInputArray mask, VectorOfKeyPoint keyPoints, IOutputArray descriptors, bool useProvidedKeyPoints)
    {
        orb.DetectAndCompute(image.GetInputArray(), mask?.GetInputArray(), out var found, descriptors.GetOutputArray(), useProvidedKeyPoints);
        keyPoints.SetValues(found.Select(x => new MKeyPoint
        {
            Point = new System.Drawing.PointF(x.Pt.X, x.Pt.Y),
            Size = x.Size,
            Angle = x.Angle,
            Response = x.Response,
            Octave = x.Octave,
            ClassId = x.ClassId,
        }).ToArray());
    }

    public void Dispose()
    {
        orb.Dispose();
    }
}

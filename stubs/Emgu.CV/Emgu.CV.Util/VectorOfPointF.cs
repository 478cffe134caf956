// Stand-in for Emgu.CV's VectorOfPointF (the package is not served here): floating-point points kept in
// an OpenCvSharp Mat (one two-channel float element per point), so OpenCV calls can read and fill it.
using System.Drawing;

namespace Emgu.CV.Util;

public class VectorOfPointF : IInputOutputArray, IDisposable
{
    private readonly OpenCvSharp.Mat cvMat;

    public VectorOfPointF()
    {
        cvMat = new OpenCvSharp.Mat();
    }

    public VectorOfPointF(PointF[] values)
    {
        cvMat = new OpenCvSharp.Mat(values.Length, 1, OpenCvSharp.MatType.CV_32FC2);
        cvMat.SetArray(values.Select(x => new OpenCvSharp.Point2f(x.X, x.Y)).ToArray());
    }

    public int Size => (int)cvMat.Total();

    public PointF[] ToArray()
    {
        if (Size == 0)
        {
            return Array.Empty<PointF>();
        }

        cvMat.GetArray(out OpenCvSharp.Point2f[] points);
        return points.Select(x => new PointF(x.X, x.Y)).ToArray();
    }

    public OpenCvSharp.InputArray GetInputArray() => cvMat;

    public OpenCvSharp.OutputArray GetOutputArray() => cvMat;

    public OpenCvSharp.InputOutputArray GetInputOutputArray() => cvMat;

    public void Dispose()
    {
        cvMat.Dispose();
    }
}

// Stand-in for Emgu.CV's VectorOfPoint (the package is not served here): integer points kept in an
// OpenCvSharp Mat (one two-channel int element per point), so OpenCV calls can read and fill it.
using System.Drawing;

namespace Emgu.CV.Util;

public class VectorOfPoint : IInputOutputArray, IDisposable
{
    private readonly OpenCvSharp.Mat cvMat;

    public VectorOfPoint()
    {
        cvMat = new OpenCvSharp.Mat();
    }

    public VectorOfPoint(Point[] values)
    {
        cvMat = new OpenCvSharp.Mat(values.Length, 1, OpenCvSharp.MatType.CV_32SC2);
        cvMat.SetArray(values.Select(x => new OpenCvSharp.Point(x.X, x.Y)).ToArray());
    }

    public int Size => (int)cvMat.Total();

    public Point[] ToArray()
    {
        if (Size == 0)
        {
            return Array.Empty<Point>();
        }

        cvMat.GetArray(out OpenCvSharp.Point[] points);
        return points.Select(x => new Point(x.X, x.Y)).ToArray();
    }

    public OpenCvSharp.InputArray GetInputArray() => cvMat;

    public OpenCvSharp.OutputArray GetOutputArray() => cvMat;

    public OpenCvSharp.InputOutputArray GetInputOutputArray() => cvMat;

    public void Dispose()
    {
        cvMat.Dispose();
    }
}

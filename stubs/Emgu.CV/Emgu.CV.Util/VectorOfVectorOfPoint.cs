// Stand-in for Emgu.CV's VectorOfVectorOfPoint (the package is not served here): a list of point lists,
// e.g. the contours that CvInvoke.FindContours finds.
using System.Drawing;

namespace Emgu.CV.Util;

public class VectorOfVectorOfPoint : IDisposable
{
    private Point[][] values = Array.Empty<Point[]>();

    public int Size => values.Length;

    /// <summary>
    /// A new vector holding a copy of the points at index; the caller disposes it.
    /// </summary>
    public VectorOfPoint this[int index] => new(values[index]);

    internal void SetValues(Point[][] newValues)
    {
        values = newValues;
    }

    public void Dispose()
    {
    }
}

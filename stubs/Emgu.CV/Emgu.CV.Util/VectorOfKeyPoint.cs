// Stand-in for Emgu.CV's VectorOfKeyPoint (the package is not served here): the key points a feature
// detector found.
using Emgu.CV.Structure;

namespace Emgu.CV.Util;

public class VectorOfKeyPoint : IDisposable
{
    private MKeyPoint[] values = Array.Empty<MKeyPoint>();

    public int Size => values.Length;

    public MKeyPoint[] ToArray() => (MKeyPoint[])values.Clone();

    internal void SetValues(MKeyPoint[] newValues)
    {
        values = newValues;
    }

    public void Dispose()
    {
    }
}

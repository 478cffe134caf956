// Stand-in for Emgu.CV's VectorOfDMatch (the package is not served here): the matches a descriptor
// matcher found.
using Emgu.CV.Structure;

namespace Emgu.CV.Util;

public class VectorOfDMatch : IDisposable
{
    private MDMatch[] values = Array.Empty<MDMatch>();

    public int Size => values.Length;

    public MDMatch[] ToArray() => (MDMatch[])values.Clone();

    internal void SetValues(MDMatch[] newValues)
    {
        values = newValues;
    }

    public void Dispose()
    {
    }
}

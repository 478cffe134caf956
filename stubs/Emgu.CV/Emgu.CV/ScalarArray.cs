// Stand-in for Emgu.CV's ScalarArray (the package is not served here): one scalar passed where an
// array is taken, e.g. the bounds of InRange.
using Emgu.CV.Structure;

namespace Emgu.CV;

public sealed class ScalarArray : IInputArray
{
    private readonly MCvScalar scalar;

    public ScalarArray(MCvScalar scalar)
    {
        this.scalar = scalar;
    }

    public OpenCvSharp.InputArray GetInputArray() => OpenCvSharp.InputArray.Create(scalar.ToScalar());
}

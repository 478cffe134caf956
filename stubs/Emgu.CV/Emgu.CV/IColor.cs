// Stand-in for Emgu.CV's IColor (the package is not served here): a pixel colour with its channel count
// and its channel values as a scalar.
using Emgu.CV.Structure;

namespace Emgu.CV;

public interface IColor
{
    int Dimension { get; }

    MCvScalar MCvScalar { get; set; }
}

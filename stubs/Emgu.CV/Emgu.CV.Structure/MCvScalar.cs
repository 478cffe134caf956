// Stand-in for Emgu.CV's MCvScalar (the package is not served here): up to four channel values.
namespace Emgu.CV.Structure;

public struct MCvScalar : IEquatable<MCvScalar>
{
    public double V0;
    public double V1;
    public double V2;
    public double V3;

    public MCvScalar(double v0, double v1 = 0, double v2 = 0, double v3 = 0)
    {
        V0 = v0;
        V1 = v1;
        V2 = v2;
        V3 = v3;
    }

    internal OpenCvSharp.Scalar ToScalar() => new(V0, V1, V2, V3);

    public bool Equals(MCvScalar other) => V0.Equals(other.V0) && V1.Equals(other.V1) && V2.Equals(other.V2) && V3.Equals(other.V3);

    public override bool Equals(object obj) => obj is MCvScalar other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(V0, V1, V2, V3);

    public override string ToString() => $"[{V0},{V1},{V2},{V3}]";
}

// Stand-in for Emgu.CV's Gray colour (the package is not served here): one intensity channel.
namespace Emgu.CV.Structure;

public struct Gray : IColor, IEquatable<Gray>
{
    public Gray(double intensity)
    {
        Intensity = intensity;
    }

    public double Intensity { get; set; }

    public int Dimension => 1;

    public MCvScalar MCvScalar
    {
        get => new(Intensity);
        set => Intensity = value.V0;
    }

    public bool Equals(Gray other) => Intensity.Equals(other.Intensity);

    public override bool Equals(object obj) => obj is Gray other && Equals(other);

    public override int GetHashCode() => Intensity.GetHashCode();

    public override string ToString() => $"[{Intensity}]";
}

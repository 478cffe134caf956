// Stand-in for Emgu.CV's Rgba colour (the package is not served here): red, green, blue and alpha
// channels in that order.
namespace Emgu.CV.Structure;

public struct Rgba : IColor, IEquatable<Rgba>
{
    public Rgba(double red, double green, double blue, double alpha)
    {
        Red = red;
        Green = green;
        Blue = blue;
        Alpha = alpha;
    }

    public double Red { get; set; }

    public double Green { get; set; }

    public double Blue { get; set; }

    public double Alpha { get; set; }

    public int Dimension => 4;

    public MCvScalar MCvScalar
    {
        get => new(Red, Green, Blue, Alpha);
        set
        {
            Red = value.V0;
            Green = value.V1;
            Blue = value.V2;
            Alpha = value.V3;
        }
    }

    public bool Equals(Rgba other) => Red.Equals(other.Red) && Green.Equals(other.Green) && Blue.Equals(other.Blue) && Alpha.Equals(other.Alpha);

    public override bool Equals(object obj) => obj is Rgba other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Red, Green, Blue, Alpha);

    public override string ToString() => $"[{Red},{Green},{Blue},{Alpha}]";
}

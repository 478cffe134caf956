// Stand-in for Emgu.CV's Bgra colour (the package is not served here): blue, green, red and alpha
// channels in OpenCV's channel order.
namespace Emgu.CV.Structure;

public struct Bgra : IColor, IEquatable<Bgra>
{
    public Bgra(double blue, double green, double red, double alpha)
    {
        Blue = blue;
        Green = green;
        Red = red;
        Alpha = alpha;
    }

    public double Blue { get; set; }

    public double Green { get; set; }

    public double Red { get; set; }

    public double Alpha { get; set; }

    public int Dimension => 4;

    public MCvScalar MCvScalar
    {
        get => new(Blue, Green, Red, Alpha);
        set
        {
            Blue = value.V0;
            Green = value.V1;
            Red = value.V2;
            Alpha = value.V3;
        }
    }

    public bool Equals(Bgra other) => Blue.Equals(other.Blue) && Green.Equals(other.Green) && Red.Equals(other.Red) && Alpha.Equals(other.Alpha);

    public override bool Equals(object obj) => obj is Bgra other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Blue, Green, Red, Alpha);

    public override string ToString() => $"[{Blue},{Green},{Red},{Alpha}]";
}

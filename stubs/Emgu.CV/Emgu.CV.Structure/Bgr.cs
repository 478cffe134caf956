// Stand-in for Emgu.CV's Bgr colour (the package is not served here): blue, green and red channels in
// OpenCV's channel order.
namespace Emgu.CV.Structure;

public struct Bgr : IColor, IEquatable<Bgr>
{
    public Bgr(double blue, double green, double red)
    {
        Blue = blue;
        Green = green;
        Red = red;
    }

    public double Blue { get; set; }

    public double Green { get; set; }

    public double Red { get; set; }

    public int Dimension => 3;

    public MCvScalar MCvScalar
    {
        get => new(Blue, Green, Red);
        set
        {
            Blue = value.V0;
            Green = value.V1;
            Red = value.V2;
        }
    }

    public bool Equals(Bgr other) => Blue.Equals(other.Blue) && Green.Equals(other.Green) && Red.Equals(other.Red);

    public override bool Equals(object obj) => obj is Bgr other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Blue, Green, Red);

    public override string ToString() => $"[{Blue},{Green},{Red}]";
}

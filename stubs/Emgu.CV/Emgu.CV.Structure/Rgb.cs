// Stand-in for Emgu.CV's Rgb colour (the package is not served here): red, green and blue channels in
// that order.
namespace Emgu.CV.Structure;

public struct Rgb : IColor, IEquatable<Rgb>
{
    public Rgb(double red, double green, double blue)
    {
        Red = red;
        Green = green;
        Blue = blue;
    }

    public double Red { get; set; }

    public double Green { get; set; }

    public double Blue { get; set; }

    public int Dimension => 3;

    public MCvScalar MCvScalar
    {
        get => new(Red, Green, Blue);
        set
        {
            Red = value.V0;
            Green = value.V1;
            Blue = value.V2;
        }
    }

    public bool Equals(Rgb other) => Red.Equals(other.Red) && Green.Equals(other.Green) && Blue.Equals(other.Blue);

    public override bool Equals(object obj) => obj is Rgb other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Red, Green, Blue);

    public override string ToString() => $"[{Red},{Green},{Blue}]";
}

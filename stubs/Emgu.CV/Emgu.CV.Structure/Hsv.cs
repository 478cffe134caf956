// Stand-in for Emgu.CV's Hsv colour (the package is not served here): hue, saturation and value, with
// OpenCV's 8-bit ranges (hue 0..180, saturation and value 0..255).
namespace Emgu.CV.Structure;

public struct Hsv : IColor, IEquatable<Hsv>
{
    public Hsv(double hue, double saturation, double value)
    {
        Hue = hue;
        Saturation = saturation;
        Value = value;
    }

    public double Hue { get; set; }

    public double Saturation { get; set; }

    public double Value { get; set; }

    public int Dimension => 3;

    public MCvScalar MCvScalar
    {
        get => new(Hue, Saturation, Value);
        set
        {
            Hue = value.V0;
            Saturation = value.V1;
            Value = value.V2;
        }
    }

    public bool Equals(Hsv other) => Hue.Equals(other.Hue) && Saturation.Equals(other.Saturation) && Value.Equals(other.Value);

    public override bool Equals(object obj) => obj is Hsv other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Hue, Saturation, Value);

    public override string ToString() => $"[{Hue},{Saturation},{Value}]";
}

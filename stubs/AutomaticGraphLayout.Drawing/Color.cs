// Stand-in for Microsoft.Msagl.Drawing (not served): an ARGB color of the drawing graph.
namespace Microsoft.Msagl.Drawing;

public readonly struct Color
{
    public Color(byte a, byte r, byte g, byte b)
    {
        A = a;
        R = r;
        G = g;
        B = b;
    }

    public byte A { get; }

    public byte R { get; }

    public byte G { get; }

    public byte B { get; }
}

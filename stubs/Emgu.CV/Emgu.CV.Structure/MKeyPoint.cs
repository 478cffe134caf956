// Stand-in for Emgu.CV's MKeyPoint (the package is not served here): one detected feature point.
using System.Drawing;

namespace Emgu.CV.Structure;

public struct MKeyPoint
{
    public PointF Point;
    public float Size;
    public float Angle;
    public float Response;
    public int Octave;
    public int ClassId;
}

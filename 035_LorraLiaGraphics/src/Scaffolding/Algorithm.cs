using System.Drawing;

namespace LorraLia.Graphics.Scaffolding;

internal static class Algorithm
{
    /// <summary>
    /// Rounds to the nearest pixel.
    /// </summary>
    public static Point ToPoint(PointF point) => Point.Round(point);
}

using System;
using System.Drawing;
using System.Linq;
using Emgu.CV.Util;

namespace LorraLia.Graphics.Scaffolding;

/// <summary>
/// Closed polyline: each point is joined to the next and the last to the first.
/// </summary>
public sealed class LineSegments : VectorOfPointF
{
    private readonly PointF[] points;

    public LineSegments(PointF[] points) : base(points)
    {
        this.points = points;
    }

    /// <summary>
    /// Number of segments, which for a closed polyline equals the number of points.
    /// </summary>
    public int Length => points.Length;

    public double PerimeterLength => points
        .Select((point, idx) => points[(idx + 1) % points.Length] - new SizeF(point))
        .Sum(delta => Math.Sqrt(delta.X * delta.X + delta.Y * delta.Y));

    public static explicit operator PointF[](LineSegments lineSegments) => lineSegments.points.ToArray();
}

using System;
using System.Drawing;
using System.Numerics;
using LorraLia.Shared.Model;

namespace LorraLia.Shared.Scaffolding;

/// <summary>
/// Transforms and anchor points of System.Drawing rectangles and points.
/// </summary>
public static class DrawingGeometryExtensions
{
    /// <summary>
    /// Smallest whole-pixel rectangle holding the four transformed corners.
    /// </summary>
    public static Rectangle TransformRectangle(this Matrix3x2 matrix, Rectangle rect)
    {
        var result = new RectangleTransformer(matrix).Transform(new SixLabors.ImageSharp.Rectangle(rect.X, rect.Y, rect.Width, rect.Height));
        return new Rectangle(result.X, result.Y, result.Width, result.Height);
    }

    /// <summary>
    /// Smallest rectangle holding the four transformed corners.
    /// </summary>
    public static RectangleF TransformRectangle(this Matrix3x2 matrix, RectangleF rect)
    {
        var a = Vector2.Transform(new Vector2(rect.Left, rect.Top), matrix);
        var b = Vector2.Transform(new Vector2(rect.Right, rect.Top), matrix);
        var c = Vector2.Transform(new Vector2(rect.Left, rect.Bottom), matrix);
        var d = Vector2.Transform(new Vector2(rect.Right, rect.Bottom), matrix);
        var min = Vector2.Min(Vector2.Min(a, b), Vector2.Min(c, d));
        var max = Vector2.Max(Vector2.Max(a, b), Vector2.Max(c, d));
        return RectangleF.FromLTRB(min.X, min.Y, max.X, max.Y);
    }

    /// <summary>
    /// The transformed point rounded to whole pixels.
    /// </summary>
    public static Point TransformPoint(this Matrix3x2 matrix, Point point)
    {
        return Point.Round(matrix.TransformPoint(new PointF(point.X, point.Y)));
    }

    public static PointF TransformPoint(this Matrix3x2 matrix, PointF point)
    {
        var result = Vector2.Transform(new Vector2(point.X, point.Y), matrix);
        return new PointF(result.X, result.Y);
    }

    /// <summary>
    /// The point of the rectangle that the anchor names: a corner, the middle of an edge or the center.
    /// </summary>
    public static Point LocationOf(this Rectangle rect, RegionAnchorType anchorType)
    {
        var location = ((RectangleF)rect).LocationOf(anchorType);
        return new Point((int)location.X, (int)location.Y);
    }

    public static PointF LocationOf(this RectangleF rect, RegionAnchorType anchorType)
    {
        var centerX = rect.X + rect.Width / 2;
        var centerY = rect.Y + rect.Height / 2;
        return anchorType switch
        {
            RegionAnchorType.TopLeft => new PointF(rect.Left, rect.Top),
            RegionAnchorType.Top => new PointF(centerX, rect.Top),
            RegionAnchorType.TopRight => new PointF(rect.Right, rect.Top),
            RegionAnchorType.Right => new PointF(rect.Right, centerY),
            RegionAnchorType.BottomRight => new PointF(rect.Right, rect.Bottom),
            RegionAnchorType.Bottom => new PointF(centerX, rect.Bottom),
            RegionAnchorType.BottomLeft => new PointF(rect.Left, rect.Bottom),
            RegionAnchorType.Left => new PointF(rect.Left, centerY),
            RegionAnchorType.Center => new PointF(centerX, centerY),
            _ => throw new ArgumentOutOfRangeException(nameof(anchorType), anchorType, null)
        };
    }

    public static string ToFormattedString(this Point point)
    {
        return $"{point.X}, {point.Y}";
    }
}

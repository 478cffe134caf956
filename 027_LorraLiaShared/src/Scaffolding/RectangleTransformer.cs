using System;
using System.Linq;
using System.Numerics;
using PointF = System.Drawing.PointF;
using Rectangle = SixLabors.ImageSharp.Rectangle;

namespace LorraLia.Shared.Scaffolding;

/// <summary>
/// Applies a 2D transform to rectangles: the four corners are transformed and the result is the
/// smallest whole-pixel rectangle holding them.
/// </summary>
public sealed class RectangleTransformer
{
    private readonly Matrix3x2 matrix;

    public RectangleTransformer(Matrix3x2 matrix)
    {
        this.matrix = matrix;
    }

    public Rectangle Transform(Rectangle bounds)
    {
        var corners = new[]
        {
            Vector2.Transform(new Vector2(bounds.Left, bounds.Top), matrix),
            Vector2.Transform(new Vector2(bounds.Right, bounds.Top), matrix),
            Vector2.Transform(new Vector2(bounds.Left, bounds.Bottom), matrix),
            Vector2.Transform(new Vector2(bounds.Right, bounds.Bottom), matrix),
        };
        var left = (int)Math.Floor(corners.Min(x => x.X));
        var top = (int)Math.Floor(corners.Min(x => x.Y));
        var right = (int)Math.Ceiling(corners.Max(x => x.X));
        var bottom = (int)Math.Ceiling(corners.Max(x => x.Y));
        return Rectangle.FromLTRB(left, top, right, bottom);
    }
}

public static class RectangleFExtensions
{
    public static PointF MidPoint(this System.Drawing.RectangleF rect)
    {
        return new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Numerics;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;

namespace LorraLia.Graphics.Scaffolding;

public static partial class OpenCvExtensions
{
    /// <summary>
    /// Draws imageToDraw onto canvas through transformation, which maps a point (x, y) of the image to
    /// (x*M11 + y*M21 + M31, x*M12 + y*M22 + M32) on the canvas; canvas pixels the image does not cover
    /// become zero.
    /// </summary>
    public static void DrawImageUsingTransformation<TColor, TDepth>(this Image<TColor, TDepth> canvas, Image<TColor, TDepth> imageToDraw, Matrix3x2 transformation)
        where TColor : struct, IColor
        where TDepth : struct
    {
        using var matrix = new Mat(2, 3, DepthType.Cv32F, 1);
        matrix.SetTo(new[] { transformation.M11, transformation.M21, transformation.M31, transformation.M12, transformation.M22, transformation.M32 });
        CvInvoke.WarpAffine(imageToDraw, canvas, matrix, canvas.Size);
    }

    /// <summary>
    /// Turns the contour into a closed polyline without repeated points and without points that lie on
    /// the straight line between their neighbours, so each remaining segment is a side of the outline.
    /// </summary>
    public static LineSegments SimplifyToLineSegments(this VectorOfPoint contour)
    {
        var points = contour.ToArray();
        var corners = points
            .Where((point, idx) =>
            {
                var previous = points[(idx + points.Length - 1) % points.Length];
                var next = points[(idx + 1) % points.Length];
                var cross = (long)(point.X - previous.X) * (next.Y - point.Y) - (long)(point.Y - previous.Y) * (next.X - point.X);
                return point != previous && cross != 0;
            })
            .Select(x => new PointF(x.X, x.Y))
            .ToArray();
        return new LineSegments(corners);
    }
}

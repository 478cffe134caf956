/*
 * Geometry helpers: one picks a point inside a rectangle for a region anchor, and the other maps
 * an integer rectangle through a 2D affine matrix using RectangleTransformer.
 */
using System.Drawing;
using System.Numerics;
using LorraLia.Shared.Model;
using SixLabors.ImageSharp;
using Matrix3x2 = System.Numerics.Matrix3x2;
using PointF = System.Drawing.PointF;
using Rectangle = SixLabors.ImageSharp.Rectangle;
using RectangleF = SixLabors.ImageSharp.RectangleF;
using Size = SixLabors.ImageSharp.Size;

namespace LorraLia.Shared.Scaffolding;

public static class GeometryExtensions
{
    public static PointF ToPointInRegion(this System.Drawing.RectangleF rect, RegionAnchorType anchorType)
    {
        return rect.MidPoint();
    }

    /// <summary>
    /// A new RectangleTransformer is built for each call, so nothing is cached between calls.
    /// </summary>
    public static Rectangle Transform(this Rectangle bounds, Matrix3x2 transformationMatrix)
    {
        var transformer = new RectangleTransformer(transformationMatrix);
        var result = transformer.Transform(bounds);
        return result;
    }
}

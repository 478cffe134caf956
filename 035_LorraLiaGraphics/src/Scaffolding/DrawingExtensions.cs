/*
 * Draws polygons and masks onto Emgu CV images. PreparePolygonMask draws a closed polyline onto a
 * black single-channel mask and takes its outer contour. It reduces that contour with ApproxPolyDP
 * until it has no more vertices than the input polygon, then redraws the reduced polygon.
 * DrawPolygonWithClipping blends the result onto an image through DrawMask at half strength, while
 * DrawPolygon draws the points directly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace LorraLia.Graphics.Scaffolding;

public static class DrawingExtensions
{
    /// <summary>
    /// Converts the mask to the image's color type, paints color wherever the mask is nonzero, and
    /// adds alpha times that overlay to the image in place; unmasked pixels add zero. For byte
    /// images, pixel 100 with color 200 and alpha 0.5 gives 200, and sums above 255 saturate.
    /// </summary>
    public static void DrawMask<TColor, TDepth>(this Image<TColor, TDepth> image, Image<Gray, byte> mask, TColor color, double alpha = 0.5)
        where TColor : struct, IColor
        where TDepth : new()
    {
        if (image == null) throw new ArgumentNullException(nameof(image));
        if (mask == null) throw new ArgumentNullException(nameof(mask));
        using var combinedMat = mask.Convert<TColor, TDepth>();
        combinedMat.SetValue(color, mask);
        CvInvoke.AddWeighted(image, 1.0, combinedMat, alpha, 0.0, image);
    }
    
    /// <summary>
    /// The vertex limit passed to the approximation is polygonPoints.Length, so a four-point input
    /// yields a mask of at most four corners drawn with the given thickness.
    /// </summary>
    public static Image<Gray, byte> PreparePolygonMask(Size size, PointF[] polygonPoints, int thickness)
    {
        var maskImage = new Image<Gray, byte>(size);
        maskImage.SetZero();
        maskImage.DrawPolyline(Array.ConvertAll(polygonPoints, Algorithm.ToPoint), isClosed: true, color: new Gray(255), thickness: thickness);
        using var approxPolygon = ApproximateContours(maskImage, polygonPoints.Length);
        maskImage.SetZero();
        var polygonPointsToDraw = Array.ConvertAll(approxPolygon.ToArray(), Algorithm.ToPoint);
        maskImage.DrawPolyline(polygonPointsToDraw, isClosed: true, color: new Gray(255), thickness: thickness);
        return maskImage;
    }
    
    public static void DrawPolygonWithClipping<TColor>(this Image<TColor, byte> image, PointF[] polygonPoints, TColor color, int thickness) 
        where TColor : struct, IColor
    {
        using var mask = PreparePolygonMask(image.Size, polygonPoints, thickness);
        image.DrawMask(mask, color);
    }
    
    public static void DrawPolygon<TColor>(this Image<TColor, byte> image, PointF[] polygonPoints, TColor color, int thickness) 
        where TColor : struct, IColor
    {
        image.DrawPolyline(Array.ConvertAll(polygonPoints, Algorithm.ToPoint), isClosed: true, color: color, thickness: thickness);
    }
    
    /// <summary>
    /// Starts epsilon at a twentieth of the simplified contour's perimeter and grows it by half
    /// each pass until ApproxPolyDP returns no more than expectedContoursCount points; e.g.
    /// perimeter 400 tries 20, 30, 45 and so on. Only the external contour at index 0 is used.
    /// </summary>
    private static VectorOfPointF ApproximateContours(Image<Gray, byte> maskImage, int expectedContoursCount = 4)
    {
        using var contours = new VectorOfVectorOfPoint();
        CvInvoke.FindContours(maskImage, contours, hierarchy: null, RetrType.External, ChainApproxMethod.ChainApproxSimple);
        using var contour = contours[0];
        using var lineSegments = contour.SimplifyToLineSegments();
        Debug.WriteLine($"Detected {lineSegments.Length} line segments: {string.Join(", ", (PointF[])lineSegments)}");
        var epsilon = lineSegments.PerimeterLength / 20; // Initial epsilon value
        while (true)
        {
            var approxPolygon = new VectorOfPointF();
            CvInvoke.ApproxPolyDP(lineSegments, approxPolygon, epsilon, true);
            Debug.WriteLine($"Detected contour (epsilon {epsilon}) with {approxPolygon.Size} points, expecting {expectedContoursCount}");
            if (approxPolygon.Size <= expectedContoursCount)
            {
                return approxPolygon;
            }

            epsilon *= 1.5; // Adjust epsilon for larger approximation for the next iteration
        }
    }
}

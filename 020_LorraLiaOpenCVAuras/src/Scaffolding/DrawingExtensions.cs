/*
 * Draws onto Emgu images. It can close a polygon outline, build a single-channel mask from that
 * outline, and paint a colour only where a mask is set. `DrawPolygonWithClipping` combines all
 * three.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Scaffolding
{
    public static class DrawingExtensions
    {
        /// <summary>
        /// `SetValue` with a mask writes `color` into every pixel whose mask value is nonzero and
        /// leaves the other pixels untouched.
        /// </summary>
        public static void DrawMask<TColor, TDepth>(this Image<TColor, TDepth> image, Image<Gray, byte> mask, TColor color, double alpha = 0.5)
            where TColor : struct, IColor
            where TDepth : new()
        {
            image.SetValue(color, mask);
        }

        /// <summary>
        /// The image is zeroed before drawing so that only the outline pixels, at 255, act as set
        /// when the result is used as a mask.
        /// </summary>
        public static Image<Gray, byte> PreparePolygonMask(Size size, PointF[] polygonPoints, int thickness)
        {
            var ret = new Image<Gray, byte>(size);
            ret.SetZero();
            ret.DrawPolygon(polygonPoints, new Gray(255), thickness);
            return ret;
        }
        
        /// <summary>
        /// Fills a blank copy of the image with the colour, then copies it into `image` only where
        /// the outline mask is set.
        /// </summary>
        public static void DrawPolygonWithClipping<TColor>(this Image<TColor, byte> image, PointF[] polygonPoints,
            TColor color, int thickness) where TColor : struct, IColor
        {
            var mask = PreparePolygonMask(image.Size, polygonPoints, thickness);
            using var temp = image.CopyBlank();
            temp.SetValue(color);
            temp.Copy(image, mask);
        }

        public static void DrawPolygon<TColor>(this Image<TColor, byte> image, PointF[] polygonPoints, TColor color, int thickness)
            where TColor : struct, IColor
        {
            // Appends the first point again so the polyline closes. Four corners become five
            // points with the last equal to the first, and the open polyline then draws four
            // edges. Coordinates are rounded to whole pixels.
            var detectionResultPoints = new PointF[polygonPoints.Length + 1];
            Array.Copy(polygonPoints, detectionResultPoints, polygonPoints.Length);
            detectionResultPoints[polygonPoints.Length] = detectionResultPoints[0];
            image.DrawPolyline(Array.ConvertAll(detectionResultPoints, Point.Round), false, color, thickness, LineType.EightConnected);
        }
    }
}

/*
 * Turns YOLO masks into 8-bit images. Each mask is resized to the rounded size of its bounds,
 * thresholded to 0 or 255, and placed at those bounds through a temporary ROI.
 */
using System.Diagnostics;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LorraLia.Graphics.Scaffolding;
using LorraLia.OpenCVAuras.ML.Yolo;

namespace LorraLia.OpenCVAuras.Scaffolding;

public static class YoloMaskExtensions
{
    /// <summary>
    /// Returns a new image of the given size, owned by the caller, with the binary mask copied in
    /// at its bounds. Values above threshold * 255 become 255, so the default of 0.5 cuts at 127.5.
    /// </summary>
    public static Image<Gray, byte> ToBinaryMask(this YoloMask mask, Size size, float threshold = 0.5f)
    {
        var resizedMask = new Image<Gray, byte>(size.Width, size.Height);
        var extractedMask = new Image<Gray, byte>(Rectangle.Round(mask.MaskBounds).Size);

        CvInvoke.Resize(mask.MaskImage, extractedMask, extractedMask.Size);
        CvInvoke.Threshold(extractedMask, extractedMask, threshold * 255, 255, ThresholdType.Binary);

        var rect = Rectangle.Round(mask.MaskBounds);
        // Two-pixel black rectangles clear the outer rim of both the mask and the output, so edge
        // pixels stay 0.
        CvInvoke.Rectangle(extractedMask, new Rectangle(0, 0, extractedMask.Width - 1, extractedMask.Height - 1), new MCvScalar(0, 0, 0), 2);
        CvInvoke.Rectangle(resizedMask, new Rectangle(0, 0, resizedMask.Width - 1, resizedMask.Height - 1), new MCvScalar(0, 0, 0), 2);

        Debug.WriteLine($"[{extractedMask.Width}; {extractedMask.Height}] => [{resizedMask.Width}; {resizedMask.Height}] to rect {rect}");

        // The extracted mask and the ROI share the rounded bounds size, as Copy needs. The ROI is
        // reset when the method returns, after the copy, so the returned image has no ROI set.
        using var roi = resizedMask.UseROI(rect); 
        extractedMask.Copy(resizedMask, default);

        return resizedMask;
    }
    
    public static void DrawMask(this YoloMask mask, Image<Gray, byte> output, float threshold = 0.5f)
    {
        // Because the ROI is set first, output's width, height and size here are those of the mask
        // bounds. The mask is therefore resized and thresholded at bounds size and written only
        // inside those bounds.
        using var roi = output.UseROI(Rectangle.Round(mask.MaskBounds));
        var emguRect = new Image<Gray, float>(output.Width, output.Height);

        CvInvoke.Resize(mask.MaskImage, emguRect, output.Size);
        CvInvoke.Threshold(emguRect, emguRect, threshold * 255, 255, ThresholdType.Binary);

        emguRect.Convert<Gray, byte>().Copy(output, default);
    }
}

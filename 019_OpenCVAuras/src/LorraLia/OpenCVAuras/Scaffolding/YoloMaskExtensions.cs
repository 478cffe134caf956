/*
 * Converts a YoloMask's float image into a byte mask holding only 0 and 255. ToBinaryMask
 * allocates an output of the requested size and passes it to DrawMask. DrawMask stretches a copy
 * of the whole float mask to the output size, thresholds it and writes the result over the output.
 * The mask's own image is never changed.
 */
using Drawing = System.Drawing;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Drawing;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using DynamicData;
using DynamicData.Binding;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Quality;
using Emgu.CV.Reg;
using Emgu.CV.Structure;
using Emgu.CV.Tracking;
using Emgu.CV.Util;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.ML.Yolo.BarracudaOnnx;
using LorraLia.OpenCVAuras.ML.Yolo.RawOnnx;
using LorraLia.OpenCVAuras.Scaffolding;
using LorraLia.OpenCVAuras.Scaffolding.Wpf;
using LorraLia.OpenCVAuras.Metadata.Auras;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using GuiLabs.Undo;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.Casting;
using TordaLor.Scaffolding.Wpf;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using TordaLor.UI;
using YamlDotNet.Serialization;
using Image = Emgu.CV.Image<Emgu.CV.Structure.Rgba, byte>;
using Range = System.Range;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

namespace LorraLia.OpenCVAuras.Scaffolding;

public static class YoloMaskExtensions
{
    /// <summary>
    /// The returned image is new, so the caller owns it and must dispose it.
    /// </summary>
    public static Image<Gray, byte> ToBinaryMask(this YoloMask mask, Size size, float threshold = 0.5f)
    {
        var result = new Image<Gray, byte>(size);
        mask.DrawMask(result, threshold);
        return result;
    }
    
    public static void DrawMask(this YoloMask mask, Image<Gray, byte> output, float threshold = 0.5f)
    {
        var image = mask.MaskImage;
        var target = mask.MaskBounds;
        output.Draw(Rectangle.Round(target), new Gray(0));
        
        // Working on a copy keeps the in-place resize below from altering the shared MaskImage
        // that other YoloMask copies refer to.
        using var croppedImage = image.Copy();
        // The whole mask is stretched to the full output, not just into MaskBounds; for example, a
        // 160x160 mask with a 640x480 output becomes 640x480. Lanczos4 can overshoot slightly past
        // the original values, and the threshold absorbs most of that.
        CvInvoke.Resize(croppedImage, croppedImage, new Size(output.Width, output.Height), interpolation: Inter.Lanczos4);
        var rect = new Rectangle(Point.Empty, output.Size);
        // After the resize this rectangle covers the entire copy, so the ROI selects every pixel.
        croppedImage.ROI = rect;
        // Pixels strictly greater than the threshold become 255 and all others become 0. With 0.5,
        // a value of 0.5 gives 0 and 0.51 gives 255.
        using var croppedImageThreshold = croppedImage.ThresholdBinary(new Gray(threshold), new Gray(255));
        // Scale 1 and offset 0 convert the float 0 and 255 values to bytes unchanged. The sizes
        // match because the copy was resized to the output's dimensions.
        CvInvoke.ConvertScaleAbs(croppedImageThreshold, output, 1, 0);
            
        croppedImage.ROI = Rectangle.Empty;
        croppedImageThreshold.ROI = Rectangle.Empty;
    }
}

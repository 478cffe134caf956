using System;
using System.Drawing;

namespace TordaLor.Native;

public static class OverlayExtensions
{
    /// <summary>
    /// The factor that scales the content size to the target size while keeping its aspect ratio:
    /// the content then lies inside the target when fitInside is set, else it covers the target.
    /// Example: content 400x300 to target 200x200 gives 0.5 inside, 0.667 covering.
    /// </summary>
    public static double GetScaleRatioToFit(Size targetSize, Size contentSize, bool fitInside)
    {
        var widthRatio = targetSize.Width / (double)contentSize.Width;
        var heightRatio = targetSize.Height / (double)contentSize.Height;
        return fitInside ? Math.Min(widthRatio, heightRatio) : Math.Max(widthRatio, heightRatio);
    }
}

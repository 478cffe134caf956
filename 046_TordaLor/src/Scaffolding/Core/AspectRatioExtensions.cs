using System;
using System.Drawing;

namespace TordaLor.Scaffolding;

public static class SizeExtensions
{
    /// <summary>
    /// Width divided by height.
    /// </summary>
    public static double GetAspectRatio(this Size size)
    {
        return size.Width / (double)size.Height;
    }
}

public static class Extensions
{
    /// <summary>
    /// The size with the given aspect ratio (width / height) that fits the given size: the largest one
    /// inside it when fitInside is set, else the smallest one that covers it.
    /// Example: ratio 2 into 100x100 gives 100x50 inside, 200x100 covering.
    /// </summary>
    public static SizeF FitAspectRatioIntoSize(double aspectRatio, Size size, bool fitInside)
    {
        var widthFromHeight = size.Height * aspectRatio;
        var useHeight = fitInside ? widthFromHeight <= size.Width : widthFromHeight >= size.Width;
        return useHeight
            ? new SizeF((float)widthFromHeight, size.Height)
            : new SizeF(size.Width, (float)(size.Width / aspectRatio));
    }
}

/*
 * Converts colours between WPF `System.Windows.Media.Color`, `System.Drawing.Color` and Emgu CV
 * colour structs, and picks WPF or GDI+ pixel formats for Emgu images. Conversions into Emgu types
 * build a `Bgr` from the B, G and R components, dropping alpha, and pass it through
 * `Convert.ChangeType` to the requested type. Conversions out of Emgu types first use Emgu's
 * `Convert` to reach `Bgra` or `Bgr`, then build the target struct. The nullable overloads return
 * null for null input and otherwise forward to the non-nullable ones.
 */
using System;
using System.Windows.Media;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Scaffolding;

public static class ColorExtensions
{
    /// <summary>
    /// Goes through `Bgr` and then Emgu's colour-space conversion, so any alpha in the source
    /// colour is lost.
    /// </summary>
    public static Hsv ToHsv(this Color color)
    {
        return ToColor<Bgr>(color).Convert<Hsv>();
    }

    /// <summary>
    /// Emgu stores channels in blue, green, red order, so a WPF colour with A=128, R=10, G=20, B=30
    /// becomes `Bgr(30, 20, 10)` and the alpha of 128 is discarded.
    /// </summary>
    public static TColor ToColor<TColor>(this Color color) where TColor : struct, IColor
    {
        return (TColor) System.Convert.ChangeType(new Bgr(color.B, color.G, color.R), typeof(TColor));
    }

    /// <summary>
    /// Unlike the Emgu conversions, this keeps alpha; `FromArgb` takes the components in A, R, G, B
    /// order.
    /// </summary>
    public static System.Drawing.Color ToWinColor(this Color color)
    {
        return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }
        
    public static TColor? ToColor<TColor>(this Color? color) where TColor : struct, IColor
    {
        return color?.ToColor<TColor>();
    }

    public static TColor ToColor<TColor>(this global::System.Drawing.Color color) where TColor : struct, IColor
    {
        return (TColor) System.Convert.ChangeType(new Bgr(color.B, color.G, color.R), typeof(TColor));
    }

    public static TColor? ToColor<TColor>(this global::System.Drawing.Color? color) where TColor : struct, IColor
    {
        return color?.ToColor<TColor>();
    }

    /// <summary>
    /// Converting to `Bgra` first lets any Emgu colour type supply an alpha channel. Emgu channel
    /// values are doubles, so the byte casts truncate any fraction.
    /// </summary>
    public static Color ToWpfColor<TColor>(this TColor color) where TColor : struct, IColor
    {
        var bgra = color.Convert<Bgra>();
        return Color.FromArgb((byte) bgra.Alpha, (byte) bgra.Red, (byte) bgra.Green, (byte) bgra.Blue);
    }

    public static Color? ToWpfColor<TColor>(this TColor? color) where TColor : struct, IColor
    {
        return color?.ToWpfColor();
    }

    /// <summary>
    /// Only red, green and blue are used, and the three-argument `FromArgb` makes the result fully
    /// opaque.
    /// </summary>
    public static global::System.Drawing.Color ToWinColor<TColor>(this TColor color) where TColor : struct, IColor
    {
        var bgr = color.Convert<Bgr>();
        return global::System.Drawing.Color.FromArgb((byte)bgr.Red, (byte)bgr.Green, (byte)bgr.Blue);
    }

    public static TOtherColor ToColor<TColor, TOtherColor>(this TColor color)
        where TColor : struct, IColor
        where TOtherColor : struct, IColor
    {
        return color.Convert<TOtherColor>();
    }

    /// <summary>
    /// Matches the Emgu colour type exactly; any type not listed, such as `Hsv`, gets
    /// `PixelFormats.Default`.
    /// </summary>
    public static System.Windows.Media.PixelFormat ToWpfPixelFormat(System.Type colorType)
    {
        if (colorType == typeof(Gray))
        {
            return System.Windows.Media.PixelFormats.Gray8;
        }

        if (colorType == typeof(Bgr))
        {
            return System.Windows.Media.PixelFormats.Bgr24;
        }

        if (colorType == typeof(Bgra))
        {
            return System.Windows.Media.PixelFormats.Bgra32;
        }

        if (colorType == typeof(Rgb))
        {
            return System.Windows.Media.PixelFormats.Rgb24;
        }

        if (colorType == typeof(Rgba))
        {
            return System.Windows.Media.PixelFormats.Rgba64;
        }

        return System.Windows.Media.PixelFormats.Default;
    }

    /// <summary>
    /// Decides by channel count alone, so `TColor` and `TDepth` are not consulted: a 3-channel
    /// `Rgb` image still reports `Bgr24`. Counts other than 1, 3 or 4 throw.
    /// </summary>
    public static System.Windows.Media.PixelFormat ToWpfPixelFormat<TColor, TDepth>(this Image<TColor, TDepth> image)
        where TDepth : new()
        where TColor : struct, IColor
    {
        if (image.NumberOfChannels == 3)
        {
            return ToWpfPixelFormat(typeof(Bgr));
        }

        if (image.NumberOfChannels == 4)
        {
            return ToWpfPixelFormat(typeof(Bgra));
        }

        if (image.NumberOfChannels == 1)
        {
            return System.Windows.Media.PixelFormats.Gray8;
        }

        throw new NotImplementedException($"Image with {image.NumberOfChannels} channels is not supported");
    }

    /// <summary>
    /// Unlike the WPF variant, a 1-channel image is not handled here and throws along with every
    /// count other than 3 or 4.
    /// </summary>
    public static System.Drawing.Imaging.PixelFormat ToWinPixelFormat<TColor, TDepth>(this Image<TColor, TDepth> image)
        where TDepth : new()
        where TColor : struct, IColor
    {
        if (image.NumberOfChannels == 3)
        {
            return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        }

        if (image.NumberOfChannels == 4)
        {
            return System.Drawing.Imaging.PixelFormat.Format32bppArgb;
        }

        throw new NotImplementedException($"Image with {image.NumberOfChannels} channels is not supported");
    }
}

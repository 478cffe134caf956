/*
 * Converts colors between ImageSharp and the WPF and System.Drawing color types, channel by
 * channel. Conversions out of ImageSharp go through an Rgba32 pixel first to read 8-bit channels.
 * The ARGB factories there take alpha first, unlike ImageSharp's FromRgba.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace LorraLia.Shared.Scaffolding;

public static class SharpColorExtensions
{
    public static Color ToSharpColor(this System.Windows.Media.Color color)
    {
        return Color.FromRgba(color.R, color.G, color.B, color.A);
    }
    
    public static System.Windows.Media.Color ToWpfColor(this Color color)
    {
        var rgba = color.ToPixel<Rgba32>();
        return System.Windows.Media.Color.FromArgb(rgba.A, rgba.R, rgba.G, rgba.B);
    }
    
    public static Color ToSharpColor(this System.Drawing.Color color)
    {
        return Color.FromRgba(color.R, color.G, color.B, color.A);
    }
    
    public static System.Drawing.Color ToWinColor(this Color color)
    {
        var rgba = color.ToPixel<Rgba32>();
        return System.Drawing.Color.FromArgb(rgba.A, rgba.R, rgba.G, rgba.B);
    }
}

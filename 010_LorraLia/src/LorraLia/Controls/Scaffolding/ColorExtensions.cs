/*
 * Converts colours between WPF and MSAGL in both directions, copying alpha, red, green and blue
 * unchanged.
 */
using System.Windows.Media;

namespace LorraLia.Controls.Scaffolding;

public static class ColorExtensions
{
    public static Color ToWpfColor(this Microsoft.Msagl.Drawing.Color value)
    {
        return Color.FromArgb(value.A, value.R, value.G, value.B);
    }

    public static Microsoft.Msagl.Drawing.Color ToMsaglColor(this Color value)
    {
        return new Microsoft.Msagl.Drawing.Color(value.A, value.R, value.G, value.B);
    }
}
